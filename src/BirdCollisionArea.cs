/*
 * When an object with a PlayerMovementManager enters, this trigger zone plays a sound and launches
 * every listed bird, then disables its own collider so it fires only once.
 */
using System.Collections.Generic;
using CyvoDex.Player;
using UnityEngine;

public class BirdCollisionArea : MonoBehaviour
{
    public List<BirdAI> birdList;
    [SerializeField]
    private AudioSource audioSource;

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.GetComponent<PlayerMovementManager>())
        {
            audioSource.Play();
            foreach (BirdAI bird in birdList)
                bird.startFly();
            GetComponent<Collider>().enabled = false;
        }
    }
}
