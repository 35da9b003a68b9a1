/*
 * Invokes a UnityEvent after a delay given per call, with a context menu item to trigger it
 * immediately.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class WaitEvent : MonoBehaviour
{
    public UnityEvent afterTime;

    [ContextMenu("Trigger NOW!")]
    private void DebugTriggerNow()
    {
        ExecuteAfter(0);
    }

    public void ExecuteAfter(float seconds)
    {
        // Each call starts its own coroutine, so several calls lead to several invocations.
        StartCoroutine(WaitCoroutine(seconds));
    }

    IEnumerator WaitCoroutine(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        afterTime.Invoke();
    }
}
