/*
 * A ScriptableObject event asset that keeps a list of listeners and calls each of them when Raise
 * is invoked.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class GameEvent : ScriptableObject
{
    private List<GameEventListener> listeners = new List<GameEventListener>();
    
    public void Raise()
    {
        // Going from the end means a listener can unregister itself during its response without
        // causing the next listener to be skipped.
        for(int i = listeners.Count - 1; i >= 0; i--)
        {
            listeners[i].OnEventRaised();
        }
    }

    public void RegisterListener(GameEventListener listener)
    {
        // Duplicates are not checked, so registering twice makes the listener respond twice.
        listeners.Add(listener);
    }

    public void UnregisterListener(GameEventListener listener)
    {
        listeners.Remove(listener);
    }
}
