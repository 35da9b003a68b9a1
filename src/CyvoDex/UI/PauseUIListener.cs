/*
 * Hides mainCanvas on OnGamePaused and shows it again on OnGameResumed; subclasses inherit this
 * pause behaviour.
 */
using UnityEngine;

namespace CyvoDex.UI {
    public class PauseUIListener : MonoBehaviour {

        [SerializeField] protected Canvas mainCanvas;

        public void OnGameResumed() {
            mainCanvas.enabled = true;
        }

        public void OnGamePaused() {
            mainCanvas.enabled = false;
        }
    }
}
