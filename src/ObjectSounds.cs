/*
 * Holds impact, throw and grab clip lists for three weight classes and returns the list matching
 * an ObjectSoundType. Each getter switches on the type and returns null for any value other than
 * Heavy, Medium or Light, so callers picking a random clip must handle a null list as well as an
 * empty one.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectSounds : MonoBehaviour
{
    public List<AudioClip> lightImpactClips;
    public List<AudioClip> mediumImpactClips;
    public List<AudioClip> heavyImpactClips;
    public List<AudioClip> lightThrowClips;
    public List<AudioClip> mediumThrowClips;
    public List<AudioClip> heavyThrowClips;
    public List<AudioClip> lightGrabClips;
    public List<AudioClip> mediumGrabClips;
    public List<AudioClip> heavyGrabClips;

    /// <summary>
    /// Impact clips for the weight class, or null for an unlisted type.
    /// </summary>
    public List<AudioClip> GetImpactSounds(ObjectSoundType type)
    {
        switch (type)
        {
            case ObjectSoundType.Heavy:
                {
                    return heavyImpactClips;
                }

            case ObjectSoundType.Medium:
                {
                    return mediumImpactClips;
                }

            case ObjectSoundType.Light:
                {
                    return lightImpactClips;
                }

            default:
                return null;
        }
    }

    /// <summary>
    /// Throw clips for the weight class, or null for an unlisted type.
    /// </summary>
    public List<AudioClip> GetThrowSounds(ObjectSoundType type)
    {
        switch (type)
        {
            case ObjectSoundType.Heavy:
                {
                    return heavyThrowClips;
                }

            case ObjectSoundType.Medium:
                {
                    return mediumThrowClips;
                }

            case ObjectSoundType.Light:
                {
                    return lightThrowClips;
                }

            default:
                return null;
        }
    }

    /// <summary>
    /// Grab clips for the weight class, or null for an unlisted type.
    /// </summary>
    public List<AudioClip> GetGrabSounds(ObjectSoundType type)
    {
        switch (type)
        {
            case ObjectSoundType.Heavy:
                {
                    return heavyGrabClips;
                }

            case ObjectSoundType.Medium:
                {
                    return mediumGrabClips;
                }

            case ObjectSoundType.Light:
                {
                    return lightGrabClips;
                }

            default:
                return null;
        }
    }
}
