/*
 * Each time the object is enabled, waits secondsToWait and then invokes afterTime once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class TimeEvent : MonoBehaviour
{
    public UnityEvent afterTime;
    public float secondsToWait;

    private void OnEnable()
    {
        // Every enable starts its own countdown, so enabling again queues one more invocation.
        StartCoroutine(WaitCoroutine());
    }

    IEnumerator WaitCoroutine()
    {
        yield return new WaitForSeconds(secondsToWait);
        afterTime.Invoke();
    }
}
