/*
 * Holds the project's audio setup as an asset: mixer groups and two tables that pair an enum value
 * with a clip, so code can look up a clip by type.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

[Serializable]
public class Sound
{
    public SoundType sound;
    public AudioClip clip;
}

[Serializable]
public class Music
{
    public MusicType sound;
    public AudioClip clip;
}

[CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/AudioManagerScriptableObject", order = 1)]
public class AudioManagerScriptableObject : ScriptableObject
{
    public AudioMixer mixer;
    AudioMixerGroup[] mixerGroups;
    public AudioMixerGroup masterGroup;
    public AudioMixerGroup musicGroup;
    public AudioMixerGroup soundsGroup;
    public AudioMixerGroup uiGroup;
    public Sound[] sounds;
    public Music[] musics;

    /// <summary>
    /// Returns the clip of the first entry in musics whose type matches. Every type asked for must
    /// have an entry, or reading clip fails on the null that Find returns.
    /// </summary>
    public AudioClip getMusicClip(MusicType type)
    {
        return Array.Find(musics, song => song.sound == type).clip;
    }

    /// <summary>
    /// Does the same lookup over sounds, keyed by SoundType; duplicates resolve to the earliest
    /// entry.
    /// </summary>
    public AudioClip getSoundClip(SoundType type)
    {
        return Array.Find(sounds, sound => sound.sound == type).clip;
    }
}
