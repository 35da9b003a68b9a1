/*
 * Tracks whether the game is paused and in which mode, and drives the pause effects. PauseGame
 * freezes time, stops gamepad vibration and raises the paused event. PauseGameWithEffect adds the
 * post-processing switch, muted sounds and cursor handling. Unpausing restores time, cursor and
 * sound at once, but keeps isPaused set until the post-processing transition time has passed, then
 * raises the resumed event.
 */
using UnityEngine;
using CyvoDex.Audio;
using System.Collections;

namespace CyvoDex.Systems
{
    public class PauseManager : MonoBehaviour
    {
        [SerializeField] GameEvent onPausedGE;
        [SerializeField] GameEvent onResumedGE;

        PostProcessingManager postProcessingManager;
        PlayerDeviceManager playerDeviceManager;
        PauseMode currentPauseMode;
        bool isPaused;

        IEnumerator delayCoroutine;

        private void Awake()
        {
            postProcessingManager = FindObjectOfType<PostProcessingManager>();
            playerDeviceManager = FindObjectOfType<PlayerDeviceManager>();
        }

        public bool IsCurrentlyPaused()
        {
            return isPaused;
        }

        /// <summary>
        /// Pause changes are allowed when nothing is paused, or when the request comes from the
        /// mode that paused. For example, while paused in InventoryMenu, a request for any other
        /// mode returns false.
        /// </summary>
        public bool CanManagePause(PauseMode pauseMode)
        {
            if (!isPaused)
            {
                return true;
            }

            if (isPaused && currentPauseMode == pauseMode)
            {
                return true;
            }

            return false;
        }

        public void PauseGame(PauseMode pauseMode)
        {
            GamepadManager.Instance.StopVibrating();
            currentPauseMode = pauseMode;
            isPaused = true;
            onPausedGE.Raise();
            // A timeScale of 0 stops scaled time, so anything that must keep running while paused
            // has to use unscaled or realtime timing.
            Time.timeScale = 0.0f;
        }

        public void PauseGameWithEffect(PauseMode pauseMode)
        {
            PauseGame(pauseMode);
            postProcessingManager.SwitchToPause();
            AudioManager.Instance.UpdateSound(SoundEvent.MuteSounds);

            // Controller players get a hidden cursor. Other devices get a free, visible one.
            if (playerDeviceManager.currentDevice == PlayerDevices.CONTROLLER)
            {
                Cursor.visible = false;
            }
            else
            {
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
            }

            // Pausing again before a pending unpause finishes cancels it. Otherwise isPaused would
            // be cleared and the resumed event raised during the new pause.
            if (delayCoroutine != null)
            {
                StopCoroutine(delayCoroutine);
                delayCoroutine = null;
            }
        }

        /// <summary>
        /// Unpause our current effect
        /// </summary>
        public void UnPauseGameWithEffect()
        {
            postProcessingManager.SwitchToPlay();
            Time.timeScale = 1.0f;
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
            AudioManager.Instance.UpdateSound(SoundEvent.UnmuteSounds);
            AudioManager.Instance.UpdateSound(SoundEvent.UnmuteMusic);

            delayCoroutine = DelayUnPause();
            StartCoroutine(delayCoroutine);
        }
        IEnumerator DelayUnPause()
        {
            // This wait runs in real time and matches the length of the post-processing fade back
            // to play.
            yield return new WaitForSecondsRealtime(postProcessingManager.transitionInSeconds);
            isPaused = false;
            onResumedGE.Raise();
        }
    }
}
