/*
 * Fires the Animator's Show trigger at Start and again each time the Journal gameplay action is
 * performed, with the Gameplay action map turned on only while this component is enabled.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace CyvoDex.UI {
    /// <summary>
    /// Plays the quest animation once at Start.
    /// </summary>
    public class QuestUIManager : MonoBehaviour  {

        [SerializeField] private Animator animator;

        private PlayerControls playerControls;

        /// <summary>
        /// The controls are created here because OnEnable, which runs after Awake, enables their
        /// Gameplay map.
        /// </summary>
        private void Awake() {
            playerControls = new PlayerControls();
            playerControls.Gameplay.Journal.performed += UserJournalPerformed;
            playerControls.Gameplay.Journal.canceled += UserJournalCanceled;
        }

        private void Start() {
            ShowCurrentQuest();		
        }

        private void OnEnable() {
            playerControls.Gameplay.Enable();
        }

        private void OnDisable() {
            playerControls.Gameplay.Disable();
        }

        public void ShowCurrentQuest() {
            animator.SetTrigger("Show");
        }

        private void UserJournalPerformed(InputAction.CallbackContext context) {
            ShowCurrentQuest();
        }

        private void UserJournalCanceled(InputAction.CallbackContext context) {
        }
    }
}
