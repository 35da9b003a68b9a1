/*
 * Shows and hides individual tutorial tips on request, for movement, interaction, running,
 * jumping, crouching, inventory and journal. The run tip also hides itself when the player
 * performs Run or ToggleRun, through a PlayerControls Gameplay map enabled with this component. On
 * pause every tip's GameObject is deactivated, and on resume all are reactivated.
 */
using UnityEngine;
using UnityEngine.Assertions.Must;
using UnityEngine.InputSystem;

namespace CyvoDex.UI {
    public class TutorialPanel : MonoBehaviour {

        [SerializeField] private TutorialTip movementTip;
        [SerializeField] private TutorialTip interactTip;
        [SerializeField] private TutorialTip runTip;
        [SerializeField] private TutorialTip jumpTip;
        [SerializeField] private TutorialTip crouchTip;
        [SerializeField] private TutorialTip inventoryTip;
        [SerializeField] private TutorialTip journalTip;

        private PlayerControls playerControls;

        private void Awake() {
            // Holds its own PlayerControls instance; the run callbacks fire only while this
            // component is enabled.
            playerControls = new PlayerControls();

            // Both run actions hide the run tip, even if it was never shown.
            playerControls.Gameplay.Run.performed += ctx => HideRunTutorial();
            playerControls.Gameplay.ToggleRun.performed += ctx => HideRunTutorial();
        }

        private void OnEnable() {
            playerControls.Gameplay.Enable();
        }

        private void OnDisable() {
            playerControls.Gameplay.Disable();
        }

        /// <summary>
        /// Each Show and Hide method just forwards to the matching TutorialTip.
        /// </summary>
        public void ShowMovementTutorial() {
            movementTip.Show();
        }
        public void HideMovementTutorial() {
            movementTip.Hide();
        }
        public void ShowInventoryTutorial() {
            inventoryTip.Show();
        }
        public void HideInventoryTutorial() {
            inventoryTip.Hide();
        }
        public void ShowInteractTutorial() {
            interactTip.Show();
        }
        public void HideInteractTutorial() {
            interactTip.Hide();
        }
        public void ShowJumpTutorial() {
            jumpTip.Show();
        }
        public void HideJumpTutorial() {
            jumpTip.Hide();
        }
        public void ShowCrouchTutorial() {
            crouchTip.Show();
        }
        public void HideCrouchTutorial() {
            crouchTip.Hide();
        }

        public void ShowRunTutorial() {
            runTip.Show();
        }

        public void HideRunTutorial() {
            runTip.Hide();
        }

        public void ShowJournalTutorial() {
            journalTip.Show();
        }

        public void HideJournalTutorial() {
            journalTip.Hide();
        }

        public void OnGamePaused() {
            ModifyActive(false);
        }

        public void OnGameResumed() {
            // Resume reactivates every tip object regardless of its state before the pause.
            ModifyActive(true);
        }

        /// <summary>
        /// Only toggles the GameObjects; it calls neither Show nor Hide.
        /// </summary>
        private void ModifyActive(bool status) {
            movementTip.gameObject.SetActive(status);
            crouchTip.gameObject.SetActive(status);
            jumpTip.gameObject.SetActive(status);
            runTip.gameObject.SetActive(status);
            interactTip.gameObject.SetActive(status);
            journalTip.gameObject.SetActive(status);
            inventoryTip.gameObject.SetActive(status);
        }
    }
}
