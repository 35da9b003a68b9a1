/*
 * Invokes onStart at startup, then checks every frame whether the PlayableDirector on this object
 * has reached the end of its timeline.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Events;

public class PlayableManager : MonoBehaviour
{
    public UnityEvent onPlayableFinished;
    public UnityEvent onStart;

    protected PlayableDirector director;
    private void Awake()
    {
        // A PlayableDirector is required on the same GameObject, because Update reads it every
        // frame.
        director = GetComponent<PlayableDirector>();
    }

    void Start()
    {
        onStart.Invoke();    
    }

    void Update()
    {
        if(director.time >= director.duration)
        {
            // The event fires on every frame once time reaches duration, for as long as that stays
            // true.
            onPlayableFinished.Invoke();
        }
    }
}
