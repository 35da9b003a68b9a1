/*
 * Ties a GameEvent asset to a UnityEvent. The component is registered only while enabled, and its
 * response runs each time the asset is raised.
 */
using UnityEngine;
using UnityEngine.Events;

public class GameEventListener : MonoBehaviour
{
    public GameEvent Event;
    public UnityEvent response;
    
    public void OnEnable()
    {
        Event.RegisterListener(this);
    }

    private void OnDestroy()
    {
        // Destroying a component disables it first, so this Remove usually finds nothing, which
        // List.Remove ignores.
        Event.UnregisterListener(this);
    }

    public void OnDisable()
    {
        Event.UnregisterListener(this);
    }

    public virtual void OnEventRaised()
    {
        response.Invoke();
    }
}
