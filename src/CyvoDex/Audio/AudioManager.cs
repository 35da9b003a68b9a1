/*
 * Plays the game's music and sound effects through one persistent object that other code reaches
 * via the static Instance. On the first Awake it builds three AudioSource objects for music,
 * effects and UI, routes each into its mixer group, and keeps them across scene loads; later
 * copies destroy themselves. Callers send a SoundEvent to UpdateSound, which maps it to a play,
 * stop, fade or mute action, or ask UpdateMusic for a song, which fades the current track out over
 * two seconds and the new one in. Volume setters write exposed mixer parameters in decibels, and
 * the object-sounds asset supplies clip lists for physical objects.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace CyvoDex.Audio
{
    public class AudioManager : MonoBehaviour
    {
        /// <summary>
        /// Assigned by the first instance whose Awake runs; any later instance leaves it as it is
        /// and destroys itself.
        /// </summary>
        public static AudioManager Instance;

        /// <summary>
        /// Shared asset that supplies clips by type and receives the mixer groups found in Awake,
        /// so any other code reading its group fields sees the groups assigned here.
        /// </summary>
        [SerializeField] private AudioManagerScriptableObject scriptableObject;
        [SerializeField] private ObjectSoundsScriptableObject soundsScriptableObject;
        public AudioMixer mixer;
        private AudioMixerGroup[] mixerGroups;

        /// <summary>
        /// Handle of the running OffTime ticker, or null when none runs; StartTimeAlert checks it
        /// so that only one ticker exists at a time.
        /// </summary>
        private Coroutine timeAlert;

        private AudioSource musicAudio;
        private AudioSource uiAudio;
        private AudioSource soundsAudio;

        /// <summary>
        /// Number of time alerts started and not yet removed; the ticker keeps playing while it is
        /// above zero, and RemoveTimeAlert keeps it from going negative.
        /// </summary>
        private int alertsCounter;

        protected MusicType arcadeLoop = MusicType.ArcadeLoop;
        /// <summary>
        /// Song last chosen by PlayNextSong, set only after its fade-out wait; PlayMusicClip
        /// compares against it to skip a request for the song already playing.
        /// </summary>
        protected MusicType currentSong;

        protected bool musicMuted;

        private void Awake()
        {
            if (Instance == null)
            {
                // Music loops by default and ignores AudioListener.pause, so MuteSounds silences
                // effects and UI while the music keeps playing. Its volume starts at 0.7, and
                // PlayNextSong later fades it up to 1.
                musicAudio = new GameObject("MusicAudio").AddComponent<AudioSource>();
                musicAudio.loop = true;
                musicAudio.ignoreListenerPause = true;
                musicAudio.volume = 0.7f;

                soundsAudio = new GameObject("SoundsAudio").AddComponent<AudioSource>();
                uiAudio = new GameObject("UIAudio").AddComponent<AudioSource>();

                // FindMatchingGroups returns Master and the groups whose path matches beneath it;
                // the switch keeps only the four names it knows and ignores any other group. A
                // name that is not found leaves that field of the asset unchanged.
                mixerGroups = mixer.FindMatchingGroups("Master");
                foreach (var group in mixerGroups)
                {
                    switch (group.name)
                    {
                        case "Master":
                            {
                                scriptableObject.masterGroup = group;
                                break;
                            }
                        case "Music":
                            {
                                scriptableObject.musicGroup = group;
                                break;
                            }
                        case "Sounds":
                            {
                                scriptableObject.soundsGroup = group;
                                break;
                            }
                        case "UI":
                            {
                                scriptableObject.uiGroup = group;
                                break;
                            }
                    }
                }

                // Routing happens after the group search so each source takes the group just
                // found.
                musicAudio.outputAudioMixerGroup = scriptableObject.musicGroup;
                soundsAudio.outputAudioMixerGroup = scriptableObject.soundsGroup;
                uiAudio.outputAudioMixerGroup = scriptableObject.uiGroup;

                // The manager and its three sources survive scene loads, so a song keeps playing
                // from one scene into the next.
                Instance = this;
                DontDestroyOnLoad(gameObject);
                DontDestroyOnLoad(musicAudio);
                DontDestroyOnLoad(soundsAudio);
                DontDestroyOnLoad(uiAudio);
            }
            else if (Instance != this)
            {
                // A second manager never creates its own sources, so its fields stay empty and its
                // volume setters do nothing before it is removed.
                Destroy(gameObject);
            }

            // These lines run for both the kept and the discarded instance: sound pausing is
            // lifted on the live manager, and both mixers are put in Normal update mode, so they
            // follow scaled game time.
            Instance.MuteSounds(false);
            scriptableObject.soundsGroup.audioMixer.updateMode = AudioMixerUpdateMode.Normal;
            scriptableObject.musicGroup.audioMixer.updateMode = AudioMixerUpdateMode.Normal;
        }

        #region public functions
        /// <summary>
        /// Goes through PlayMusicClip, so a request for the song already playing leaves it running.
        /// </summary>
        public void UpdateMusic(MusicType musicType)
        {
            PlayMusicClip(musicType);
        }

        /// <summary>
        /// Maps each SoundEvent to one action. Correct, Win and Lose play a clip directly;
        /// BasketScore and any value not listed do nothing. Every clip played from this switch goes
        /// through the effects source, so StopSounds cuts any of them off.
        /// </summary>
        public void UpdateSound(SoundEvent soundEvent)
        {
            switch (soundEvent)
            {
                case SoundEvent.NewNote:
                    {
                        NewNote();
                        break;
                    }
                case SoundEvent.RemoveNote:
                    {
                        RemoveNote();
                        break;
                    }
                case SoundEvent.StartTimeAlert:
                    {
                        StartTimeAlert();
                        break;
                    }
                case SoundEvent.StopTimeAlert:
                    {
                        StopTimeAlert();
                        break;
                    }
                case SoundEvent.RemoveTimeAlert:
                    {
                        RemoveTimeAlert();
                        break;
                    }
                case SoundEvent.StopMusic:
                    {
                        StopMusic();
                        break;
                    }
                case SoundEvent.PlayMusic:
                    {
                        PlayMusic();
                        break;
                    }
                case SoundEvent.FadeMusic:
                    {
                        FadeMusic();
                        break;
                    }
                case SoundEvent.StopSounds:
                    {
                        StopSounds();
                        break;
                    }
                case SoundEvent.EndTime:
                    {
                        EndTime();
                        break;
                    }
                case SoundEvent.IncorrectUI:
                    {
                        IncorrectUI();
                        break;
                    }
                case SoundEvent.IncorrectObject:
                    {
                        IncorrectObject();
                        break;
                    }
                case SoundEvent.ObjectToInventory:
                    {
                        ObjectToInventory();
                        break;
                    }
                case SoundEvent.MuteMusic:
                    {
                        MuteMusic(true);
                        break;
                    }
                case SoundEvent.UnmuteMusic:
                    {
                        MuteMusic(false);
                        break;
                    }
                case SoundEvent.MuteSounds:
                    {
                        MuteSounds(true);
                        break;
                    }
                case SoundEvent.UnmuteSounds:
                    {
                        MuteSounds(false);
                        break;
                    }
                case SoundEvent.Correct:
                    {
                        PlaySoundClip(SoundType.CorrectObject);
                        break;
                    }
                case SoundEvent.Win:
                    {
                        PlaySoundClip(SoundType.Win);
                        break;
                    }
                case SoundEvent.Lose:
                    {
                        PlaySoundClip(SoundType.Lose);
                        break;
                    }
                case SoundEvent.BasketScore:
                    {
                        break;
                    }
                default:
                    break;
            }
        }
        #endregion

        #region SoundEvent
        private void NewNote()
        {
            PlaySoundClip(SoundType.NewNote);
        }

        private void RemoveNote()
        {
            PlaySoundClip(SoundType.RemoveNote);
        }

        /// <summary>
        /// Each call adds one to the count, but the ticker starts only if none is running; two
        /// StartTimeAlert calls therefore need two RemoveTimeAlert calls before the ticking stops.
        /// </summary>
        private void StartTimeAlert()
        {
            alertsCounter++;
            if (timeAlert == null)
            {
                timeAlert = StartCoroutine(OffTime());
            }
        }

        /// <summary>
        /// Stops the ticker without touching the count, so a later StartTimeAlert restarts it with
        /// the count it still holds.
        /// </summary>
        private void StopTimeAlert()
        {
            if (timeAlert != null)
            {
                StopCoroutine(timeAlert);
                timeAlert = null;
            }
        }

        private void RemoveTimeAlert()
        {
            alertsCounter--;
            // The lower bound of zero undoes a removal that had no matching start: a count of 0
            // goes to -1 and back to 0.
            alertsCounter = Mathf.Clamp(alertsCounter, 0, alertsCounter);
            // The ticker is stopped only when the last outstanding alert is removed.
            if (timeAlert != null && alertsCounter == 0)
            {
                StopTimeAlert();
            }
        }

        private void StopMusic()
        {
            musicAudio.Stop();
        }

        /// <summary>
        /// Resumes the current clip at whatever volume it has now; after FadeMusic that volume is 0
        /// until PlayNextSong fades it back up.
        /// </summary>
        private void PlayMusic()
        {
            musicAudio.Play();
        }

        private void FadeMusic()
        {
            // Tweens the music volume to 0 over two seconds without stopping playback.
            musicAudio.DOFade(0f, 2);
        }

        private void StopSounds()
        {
            uiAudio.Stop();
            soundsAudio.Stop();
        }

        /// <summary>
        /// Changes tracks in three steps: fade out over two seconds, wait two real-time seconds so
        /// a zero or reduced time scale does not hold the change back, then start the new clip and
        /// fade up to full volume over two more seconds. With loop true the clip becomes the
        /// source's clip and repeats; otherwise it plays once as a one-shot.
        /// </summary>
        private IEnumerator PlayNextSong(MusicType newSong, bool loop = false)
        {
            FadeMusic();
            yield return new WaitForSecondsRealtime(2);
            currentSong = newSong;

            var clip = scriptableObject.getMusicClip(newSong);
            // Stop ends the faded-out clip before the loop flag is changed and the new clip
            // starts.
            musicAudio.Stop();
            musicAudio.loop = loop;
            if (loop)
            {
                musicAudio.clip = clip;
                musicAudio.Play();
            }
            else
            {
                musicAudio.PlayOneShot(clip);
            }

            musicAudio.DOFade(1f, 2);
        }

        private void ChangeArcadeLoopMusic(MusicType newType)
        {
            arcadeLoop = newType;
        }

        private void ResetArcadeLoopMusic()
        {
            arcadeLoop = MusicType.ArcadeLoop;
        }

        private void EndTime()
        {
            PlaySoundClip(SoundType.EndTime);
        }

        private void IncorrectObject()
        {
            PlaySoundClip(SoundType.IncorrectObject);
        }

        private void IncorrectUI()
        {
            PlaySoundClip(SoundType.IncorrectUI);
        }

        private void ObjectToInventory()
        {
            PlaySoundClip(SoundType.objectToInventory);
        }

        private void PlayIntroMusic()
        {
            PlayMusicClip(MusicType.MainMenu);
        }
        #endregion


        /// <summary>
        /// Restarts only when nothing is playing or a different song is asked for, so asking for
        /// the current song again does not cut it off.
        /// </summary>
        public void PlayMusicClip(MusicType type)
        {
            if (!musicAudio.isPlaying || currentSong != type)
            {
                // The song playing fades out in PlayNextSong before the new one starts.
                StartCoroutine(PlayNextSong(type, true));
            }
        }

        private void PlayUIClip(SoundType type)
        {
            uiAudio.PlayOneShot(scriptableObject.getSoundClip(type));
        }

        /// <summary>
        /// All effect clips share one source through PlayOneShot, so several can overlap and all of
        /// them are cut by StopSounds.
        /// </summary>
        private void PlaySoundClip(SoundType type)
        {
            soundsAudio.PlayOneShot(scriptableObject.getSoundClip(type));
        }

        /// <summary>
        /// Plays the Time clip once a second while any alert is outstanding, with the first tick
        /// one second after the start. WaitForSeconds uses scaled time, so the ticking halts while
        /// the time scale is 0.
        /// </summary>
        private IEnumerator OffTime()
        {
            while (alertsCounter > 0)
            {
                yield return new WaitForSeconds(1);
                PlaySoundClip(SoundType.Time);
            }
        }

        /// <summary>
        /// Mixer volume is in decibels: 20·log10(level). A muted level of 0.001 gives -60 dB, while
        /// a level of 1 gives 0 dB.
        /// </summary>
        private void MuteMusic(bool mute = true)
        {
            musicMuted = mute;
            // Unmuting restores the level from the settings rather than a stored value: a
            // musicLevel of 0.5 gives 20·log10(0.5), about -6 dB.
            scriptableObject.musicGroup.audioMixer.SetFloat("MusicVolume", Mathf.Log10(mute ? 0.001f : SettingsManager.Instance.configSettings.musicLevel) * 20);
        }

        private void MuteSounds(bool mute = true)
        {
            // Pausing the listener pauses every AudioSource that does not ignore listener pause;
            // UnMuteSounds has the same effect as passing false.
            AudioListener.pause = mute;
        }

        public void UnMuteSounds()
        {
            AudioListener.pause = false;
        }

        /// <summary>
        /// log10(0) is negative infinity, so a slider must never pass exactly 0.
        /// </summary>
        public void SetMusicVolume(float vol)
        {
            // The null check skips the call on an instance whose sources were never created, such
            // as a discarded duplicate. A slider value of 0.1 gives -20 dB and 1 gives 0 dB.
            if (musicAudio != null)
            {
                scriptableObject.musicGroup.audioMixer.SetFloat("MusicVolume", Mathf.Log10(vol) * 20);
            }
        }

        public void SetUIVolume(float vol)
        {
            if (uiAudio != null)
            {
                // Same decibel conversion as SetMusicVolume, written to the UIVolume parameter; a
                // value of 0.01 gives -40 dB.
                scriptableObject.uiGroup.audioMixer.SetFloat("UIVolume", Mathf.Log10(vol) * 20);
            }
        }

        public void SetEffectsVolume(float vol)
        {
            if (soundsAudio != null)
            {
                // Same conversion, written to the EffectsVolume parameter.
                scriptableObject.soundsGroup.audioMixer.SetFloat("EffectsVolume", Mathf.Log10(vol) * 20);
            }
        }

        public void SetSoundsGroup(AudioSource source)
        {
            // Lets an AudioSource outside the manager play through the Sounds group, so that
            // group's mixer settings apply to it as well.
            source.outputAudioMixerGroup = scriptableObject.soundsGroup;
        }

        public List<AudioClip> GetImpactSounds(ObjectSoundType type)
        {
            // The three getters pass straight through to the object-sounds asset and return the
            // list it holds for the type.
            return soundsScriptableObject.GetImpactSounds(type);
        }

        public List<AudioClip> GetThrowSounds(ObjectSoundType type)
        {
            return soundsScriptableObject.GetThrowSounds(type);
        }

        public List<AudioClip> GetGrabSounds(ObjectSoundType type)
        {
            return soundsScriptableObject.GetGrabSounds(type);
        }
    }
}
