/*
 * Swaps the material in slot materialIndex of this object's MeshRenderer for a random one from
 * MaterialsList, once on start or every updateSeconds while loop is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class ChangeRandomMaterial : MonoBehaviour
{
    public List<Material> MaterialsList;
    public int materialIndex;
    public int updateSeconds = 5;
    public bool loop;

    private void Start()
    {
        if (loop)
        {
            StartCoroutine("LoopMaterial");
        }
        else
        {
            ChangeMaterial();
        }
    }

    IEnumerator LoopMaterial()
    {
        yield return new WaitForSeconds(updateSeconds);
        ChangeMaterial();
        StartCoroutine("LoopMaterial");
    }

    private void ChangeMaterial()
    {
        if (MaterialsList.Count == 0)
            return;
        
        Material[] aux = GetComponent<MeshRenderer>().materials;
        // The integer Random.Range excludes its upper bound, so with three materials the pick is
        // index 0, 1 or 2.
        aux[materialIndex] = MaterialsList[Random.Range(0,MaterialsList.Count)];
        GetComponent<MeshRenderer>().materials = aux;
    }
}
