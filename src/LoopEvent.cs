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
        // A loop already running is stopped first, and the handle is kept so StopLoop stops this
        // one.
        if (coroutine != null) StopCoroutine(coroutine);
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
