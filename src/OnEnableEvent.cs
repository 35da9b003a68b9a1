/*
 * Each time the object is enabled, waits timeToDelay seconds and then invokes its UnityEvent once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class OnEnableEvent : MonoBehaviour
{
    public UnityEvent onEnable;
    public float timeToDelay;

    private void OnEnable()
    {
        // Each enable starts its own coroutine, so every enable gets its own delayed invocation.
        StartCoroutine(DelayCoroutine());
    }

    IEnumerator DelayCoroutine()
    {
        yield return new WaitForSeconds(timeToDelay);
        onEnable.Invoke();
    }
}
