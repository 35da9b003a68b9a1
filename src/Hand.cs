/*
 * Measures how fast the hand moves each physics step and keeps a rotation on a virtual object,
 * which held objects read back to follow the hand.
 */
using UnityEngine;

public class Hand : MonoBehaviour
{
    protected Vector3 previous;
    protected Vector3 currentForce;
    public Rigidbody rb;
    public GameObject virtualObject;

    public bool grabbingDrink;

    void Awake()
    {
        rb = GetComponent<Rigidbody>();
    }

    private void FixedUpdate()
    {
        currentForce = (transform.position - previous) / Time.deltaTime;
        previous = transform.position;
    }

    public void ApplyVirtualObjectRotation(Quaternion newRotation)
    {
        virtualObject.transform.rotation = newRotation;
    }

    /// <summary>
    /// ApplyVirtualObjectRotation writes a world rotation, but this returns the local one.
    /// </summary>
    public Quaternion GetVirtualObjectRotation()
    {
        return virtualObject.transform.localRotation;
    }

    public Vector3 CurrentForce()
    {
        return currentForce;
    }
}
