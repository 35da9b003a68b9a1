/*
 * Fires a UnityEvent when something hits this object harder than a set relative speed, either once
 * or on every such hit.
 */
using UnityEngine;
using UnityEngine.Events;

public class ForceEvent : MonoBehaviour
{
    public Rigidbody rb;
    public float forceToTrigger;

    public bool activateOnlyOnce;

    public UnityEvent onCollisionBiggerThanForce;

    protected bool activated;

    private void OnCollisionEnter(Collision other)
    {
        // This is true when the event has not fired yet, or whenever activateOnlyOnce is off.
        if (!activated || activated && !activateOnlyOnce)
        {
            // Example: with forceToTrigger 5, an impact at relative speed 6 fires, but one at 5
            // does not.
            if (other.relativeVelocity.magnitude > forceToTrigger)
            {
                activated = true;
                onCollisionBiggerThanForce.Invoke();
            }
        }        
    }
}
