/*
 * Raises a GameEvent asset once, a set number of seconds after the scene starts, and also lets
 * other code raise it on demand.
 */
using System.Collections;
using UnityEngine;

public class GameEventRaiser : MonoBehaviour
{
    [SerializeField] private float delay = 0;
    [SerializeField] private GameEvent gameEvent;

    /// <summary>
    /// Start is a coroutine here, so the delay does not block other startup code.
    /// </summary>
    IEnumerator Start()
    {
        yield return new WaitForSeconds(delay);

        Raise();
    }

    public void Raise()
    {
        gameEvent.Raise();
    }
}
