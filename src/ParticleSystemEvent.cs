/*
 * Fires the born or death event on each frame the attached particle system's count rises or falls
 * from the previous frame.
 */
using UnityEngine;
using UnityEngine.Events;

public class ParticleSystemEvent : MonoBehaviour
{
    private ParticleSystem particle;
    private int currentParticles;

    [SerializeField] protected UnityEvent onBornEvent;
    [SerializeField] protected UnityEvent onDeathEvent;

    private void Awake()
    {
        particle = GetComponent<ParticleSystem>();
    }

    private void Update()
    {
        // Only net change counts: two births and two deaths in one frame fire nothing.
        if(onBornEvent != null && particle.particleCount > currentParticles)
        {
            onBornEvent.Invoke();
        }
        if (onDeathEvent != null && particle.particleCount < currentParticles)
        {
            onDeathEvent.Invoke();
        }
        // Saved for the next frame's comparison.
        currentParticles = particle.particleCount;
    }
}
