// Stand-in for Unity's audio (AudioClip, AudioSource, AudioListener, UnityEngine.Audio mixers): nothing is heard,
// playback is timed on the frame loop. A plain replacement for this project's tests, not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        AudioClip() { }
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0 };
    }

    public class AudioListener : Behaviour
    {
        static bool hooked;
        static bool paused;
        static float vol = 1;
        static void EnsureHooked() { if (!hooked) { hooked = true; EngineLoop.Resetting += () => { paused = false; vol = 1; }; } }
        public static bool pause { get => paused; set { EnsureHooked(); paused = value; } }
        public static float volume { get => vol; set { EnsureHooked(); vol = value; } }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop, ignoreListenerPause, playOnAwake = true;
        public AudioMixerGroup outputAudioMixerGroup;
        public float time;
        // Host reads: the last clip given to PlayOneShot and how many one-shots were played.
        public AudioClip lastOneShot;
        public int oneShotCount;
        bool playing;
        float oneShotLeft;

        public bool isPlaying => isActiveAndEnabled && (playing || oneShotLeft > 0);

        bool CanPlay()
        {
            if (isActiveAndEnabled) return true;
            Debug.LogWarning("Can not play a disabled audio source");
            return false;
        }

        public void Play()
        {
            if (!CanPlay()) return;
            playing = clip != null;
            time = 0;
        }

        public void Stop() { playing = false; time = 0; oneShotLeft = 0; }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null) { Debug.LogError("PlayOneShot was called with a null AudioClip."); return; }
            if (!CanPlay()) return;
            lastOneShot = clip;
            oneShotCount++;
            oneShotLeft = Math.Max(oneShotLeft, clip.length);
        }

        internal override void EngineEnabledChanged()
        {
            if (!enabled) Stop();
            else if (playOnAwake && gameObject.activeInHierarchy) Play();
        }

        internal override void EngineActiveChanged(bool active)
        {
            if (!enabled) return;
            if (!active) Stop();
            else if (playOnAwake) Play();
        }

        internal override void EngineUpdate(float dt, float unscaledDt)
        {
            if (!enabled) return;
            if (AudioListener.pause && !ignoreListenerPause) return;
            oneShotLeft = Math.Max(0, oneShotLeft - unscaledDt);
            if (!playing) return;
            if (clip == null) { Stop(); return; }
            time += unscaledDt;
            if (time < clip.length) return;
            if (loop && clip.length > 0) time %= clip.length;
            else { playing = false; time = 0; }
        }
    }
}

namespace UnityEngine.Audio
{
    public enum AudioMixerUpdateMode { Normal, UnscaledTime }

    public class AudioMixer : Object
    {
        AudioMixer() { }
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        AudioMixerGroup[] groups;
        public AudioMixerUpdateMode updateMode;

        // Host call: a mixer whose "Master" group has the named child groups.
        public static AudioMixer Create(string name, params string[] groupNames)
        {
            var m = new AudioMixer { name = name };
            m.groups = groupNames.Where(g => g != "Master").Distinct()
                .Select(g => new AudioMixerGroup(m, g, "Master/" + g)).Prepend(new AudioMixerGroup(m, "Master", "Master")).ToArray();
            return m;
        }

        public AudioMixerGroup[] FindMatchingGroups(string subPath) =>
            groups.Where(g => g.path.StartsWith(subPath, StringComparison.OrdinalIgnoreCase)).ToArray();
        /// <summary>
        /// Accepts any parameter name, stores the value and always returns true; Unity returns
        /// false when the mixer has no exposed parameter of that name.
        /// </summary>
        public bool SetFloat(string name, float value) { floats[name] = value; return true; }
        /// <summary>
        /// Returns false for every name not yet given to SetFloat; Unity returns true and the
        /// current value for any exposed parameter, even one never set.
        /// </summary>
        public bool GetFloat(string name, out float value) => floats.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
        internal readonly string path;
        internal AudioMixerGroup(AudioMixer mixer, string name, string path) { audioMixer = mixer; this.name = name; this.path = path; }
        public AudioMixer audioMixer { get; }
    }
}
