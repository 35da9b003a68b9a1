/*
 * Holds impact, throw and grab clip lists for light, medium and heavy objects, and gives the list
 * matching a weight class.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/ObjectSoundsScriptableObject", order = 1)]
public class ObjectSoundsScriptableObject : ScriptableObject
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
    /// Maps the weight to one impact list. The list returned is the one stored in the asset, so
    /// editing it changes the asset's data.
    /// </summary>
    public List<AudioClip> GetImpactSounds(ObjectSoundType type)
    {
        switch (type)
        {
            case ObjectSoundType.Heavy:
                return heavyImpactClips;
            case ObjectSoundType.Medium:
                return mediumImpactClips;
            case ObjectSoundType.Light:
                return lightImpactClips;
        }

        // Reached for any ObjectSoundType value other than Heavy, Medium or Light, so callers must
        // handle null.
        return null;
    }

    /// <summary>
    /// Uses the same weight mapping over the throw lists, with the same null case.
    /// </summary>
    public List<AudioClip> GetThrowSounds(ObjectSoundType type)
    {
        switch (type)
        {
            case ObjectSoundType.Heavy:
                return heavyThrowClips;
            case ObjectSoundType.Medium:
                return mediumThrowClips;
            case ObjectSoundType.Light:
                return lightThrowClips;
        }

        return null;
    }

    /// <summary>
    /// Uses the same weight mapping over the grab lists.
    /// </summary>
    public List<AudioClip> GetGrabSounds(ObjectSoundType type)
    {
        switch (type)
        {
            case ObjectSoundType.Heavy:
                return heavyGrabClips;
            case ObjectSoundType.Medium:
                return mediumGrabClips;
            case ObjectSoundType.Light:
                return lightGrabClips;
        }

        return null;
    }
}
