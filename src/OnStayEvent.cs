/*
 * Counts tagged colliders inside this trigger. A timer grows while exactly amountOfGameObjects are
 * inside and shrinks back toward zero otherwise. Once the timer passes secondsToWait, the event
 * fires.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnStayEvent : MonoBehaviour
{

    public int amountOfGameObjects = 2;
    public float secondsToWait = 2;
    protected int objectsInside;
    public string objectTag;
    public UnityEvent afterWaitSeconds;

    protected float timeInside;


    private void Update()
    {
        // Only an exact match counts, so having more objects inside than required also drains the
        // timer.
        if(objectsInside != amountOfGameObjects)
        {
            timeInside -= Time.deltaTime;
            // The timer is floored at zero. Example: after 1.5 s inside and 2 s outside, it is
            // back at 0, not -0.5.
            timeInside = Mathf.Clamp(timeInside, 0, timeInside);
        }
        else
        {
            timeInside += Time.deltaTime;
            if(timeInside > secondsToWait)
            {
                // The event fires on every frame that the count stays matched and the timer stays
                // above the limit, not just once.
                afterWaitSeconds.Invoke();
            }
        }
    }
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag.Equals(objectTag))
        {
            objectsInside++;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag.Equals(objectTag))
        {
            objectsInside--;
        }
    }
}
