using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Invokes afterTime every secondsToRepeat seconds until StopLoop, optionally once at start.
/// </summary>
public class LoopEvent : MonoBehaviour
{
    public UnityEvent afterTime;
    public float secondsToRepeat;
    public bool executeInmediate = true;

    private IEnumerator coroutine;

    public void StartLoop()
    {
        // The handle is kept so StopLoop stops the most recently started loop.
        coroutine = WaitCoroutine();
        StartCoroutine(coroutine);
    }
    public void StopLoop()
    {
        StopCoroutine(coroutine);
    }
    private IEnumerator WaitCoroutine()
    {
        if (executeInmediate)
        {
            // Fires at time zero, so the first repeat comes secondsToRepeat later.
            afterTime.Invoke();
        }

        while (true)
        {
            yield return new WaitForSeconds(secondsToRepeat);
            afterTime.Invoke();
        }
    }
}
