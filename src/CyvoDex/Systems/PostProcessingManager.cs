/*
 * Blends between the gameplay, pause and pc URP Volumes, and toggles or tweens single effects in
 * their profiles. SwitchToPause and SwitchToPlay start the same coroutine, which fades the volume
 * weights over transitionInSeconds in unscaled time, so the fade runs while timeScale is 0.
 * SwitchToPC either jumps straight to the pc volume or, while paused, first fades back to play.
 * Each effect setter uses TryGet, so a profile without that override is left unchanged.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

namespace CyvoDex.Systems
{
    public class PostProcessingManager : MonoBehaviour
    {
        public Volume playingPostProcessing;
        public Volume pausePostProcessing;
        public Volume pcPostProcessing;
        /// <summary>
        /// PauseManager reads this as well, waiting this long in real time before it reports the
        /// game unpaused.
        /// </summary>
        [SerializeField] public float transitionInSeconds = 0.5f;
        /// <summary>
        /// Holds the direction of the last pause or play switch. SwitchToPC reads it.
        /// </summary>
        bool paused;

        public void SwitchToPause()
        {
            StartCoroutine(PauseCoroutine());
        }

        public void SwitchToPlay()
        {
            StartCoroutine(PauseCoroutine(false));
        }

        IEnumerator PauseCoroutine(bool pause = true)
        {
            // The pc volume is always switched off here. Of the play and pause volumes, only the
            // one chosen by pause stays enabled.
            paused = pause;
            pcPostProcessing.enabled = false;
            playingPostProcessing.enabled = !pause;
            pausePostProcessing.enabled = pause;
            // If the main camera has URP camera data, pausing forces post-processing on. Resuming
            // restores the choice stored in SettingsManager's temporalConfigSettings.
            if (Camera.main.GetComponent<UniversalAdditionalCameraData>() != null)
            {
                if (pause)
                {
                    Camera.main.GetComponent<UniversalAdditionalCameraData>().renderPostProcessing = true;
                }
                else
                {
                    Camera.main.GetComponent<UniversalAdditionalCameraData>().renderPostProcessing = SettingsManager.Instance.temporalConfigSettings.postProcessingSettings;
                }
            }

            float t = 0;

            while (t < 1)
            {
                // t grows by real frame time divided by the transition length. With 0.5 s at 60
                // fps, each step adds about 0.033, so the fade takes about 30 frames. The clamps
                // keep both weights within 0 to 1 when the last step overshoots 1.
                t += Time.unscaledDeltaTime / transitionInSeconds;

                if (pause) 
                {
                    pausePostProcessing.weight = Mathf.Clamp(t, 0, 1);
                    playingPostProcessing.weight = Mathf.Clamp(1-t, 0, 1);
                }
                else
                {
                    playingPostProcessing.weight = Mathf.Clamp(t, 0, 1);
                    pausePostProcessing.weight = Mathf.Clamp(1 - t, 0, 1);
                }



                yield return new WaitForEndOfFrame();
            }
        }

        public void SwitchToPC()
        {
            // While paused, PausePCCoroutine first fades back to play, which clears paused. It
            // then calls SwitchToPC again, so the else branch runs.
            if (paused)
            {
                StartCoroutine(PausePCCoroutine());
            }
            else
            {
                playingPostProcessing.enabled = false;
                pausePostProcessing.enabled = false;
                pcPostProcessing.enabled = true;
            }

        }

        /// <summary>
        /// Fades selectedVolume in and the play volume out over time seconds of unscaled time, then
        /// disables the play volume.
        /// </summary>
        IEnumerator TransitionToVolume(Volume selectedVolume, float time)
        {
            float t = 0;

            // Si le volume ne s'active pas on se prend mal
            selectedVolume.enabled = true;

            while (t < 1)
            {
                t += Time.unscaledDeltaTime / time;
                selectedVolume.weight = Mathf.Clamp(t, 0, 1);
                playingPostProcessing.weight = Mathf.Clamp(1-t, 0, 1);

                yield return new WaitForEndOfFrame();
            }

            playingPostProcessing.enabled = false;
        }

        /// <summary>
        /// Bloom and motion blur are switched on all three volumes. Shadows/midtones/highlights,
        /// white balance and color adjustments are switched only on the play volume.
        /// </summary>
        public void SetPostProcessEffects(bool active)
        {
            SetBloomActive(playingPostProcessing, active);
            SetBloomActive(pcPostProcessing, active);
            SetBloomActive(pausePostProcessing, active);

            SetMotionBlur(pcPostProcessing, active);
            SetMotionBlur(pausePostProcessing, active);
            SetMotionBlur(playingPostProcessing, active);

            SetShadows(playingPostProcessing, active);
            SetWhiteBalance(playingPostProcessing, active);
            SetColorAdjustments(playingPostProcessing, active);


        }
        /// <summary>
        /// Each setter changes only the override's active flag, and only when the profile contains
        /// that override.
        /// </summary>
        private void SetBloomActive(Volume volume, bool active)
        {
            if (volume.profile.TryGet(out Bloom bloom))
            {
                bloom.active = active;
            }
        }
        
        private void SetMotionBlur(Volume volume, bool active)
        {
            if (volume.profile.TryGet(out MotionBlur motionBlur))
            {
                motionBlur.active = active;
            }
        }
        
        private void SetShadows(Volume volume, bool active)
        {
            if (volume.profile.TryGet(out ShadowsMidtonesHighlights shadows))
            {
                shadows.active = active;
            }
        }
        
        private void SetWhiteBalance(Volume volume, bool active)
        {
            if (volume.profile.TryGet(out WhiteBalance whiteBalance))
            {
                whiteBalance.active = active;
            }
        }

        private void SetColorAdjustments(Volume volume, bool active)
        {
            if (volume.profile.TryGet(out ColorAdjustments colorAdjustments))
            {
                colorAdjustments.active = active;
            }
        }

        /// <summary>
        /// The chromatic and depth of field controls act on the play volume only.
        /// </summary>
        public void ActivateChromatic()
        {
            if (playingPostProcessing.profile.TryGet(out ChromaticAberration chromatic))
            {
                chromatic.active = true;
            }
        }

        public void DeactivateChromatic()
        {
            if (playingPostProcessing.profile.TryGet(out ChromaticAberration chromatic))
            {
                chromatic.active = false;
            }
        }

        public void DoChromatic(float from, float to, float time)
        {
            if (playingPostProcessing.profile.TryGet(out ChromaticAberration chromatic))
            {
                // Intensity jumps to from at once, then DOTween animates it to to over time
                // seconds. No tween starts if the profile has no ChromaticAberration.
                chromatic.intensity.value = from;

                DOTween.To(
                    () => chromatic.intensity.value,
                    (x) => chromatic.intensity.value = x,
                    to,
                    time
                );
            }
        }
        
        public void ActivateDepth()
        {
            if (playingPostProcessing.profile.TryGet(out DepthOfField depth))
            {
                depth.active = true;
            }
        }

        public void DeactivateDepth()
        {
            if (playingPostProcessing.profile.TryGet(out DepthOfField depth))
            {
                depth.active = false;
            }
        }

        public void DoDepth(float from, float to, float time)
        {
            if (playingPostProcessing.profile.TryGet(out DepthOfField depth))
            {
                // Follows the same pattern as DoChromatic, applied to the depth of field aperture.
                depth.aperture.value = from;
                
                DOTween.To(
                    () => depth.aperture.value,
                    (x) => depth.aperture.value = x,
                    to,
                    time
                );
            }
        }
        
        
        IEnumerator PausePCCoroutine()
        {
            // This fade to play sets paused to false before the wait below ends.
            StartCoroutine(PauseCoroutine(false));

            // This wait uses scaled time, unlike the fades, so it does not finish while timeScale
            // is 0.
            yield return new WaitForSeconds(transitionInSeconds);

            SwitchToPC();

        }
    }
}
