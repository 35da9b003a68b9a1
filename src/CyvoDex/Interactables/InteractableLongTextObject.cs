/*
 * Opens a reading panel with a localized title and body when the object is clicked, pausing the
 * game in reading mode. The next Interact or Back action closes it again. The object owns a
 * private input-actions instance whose gameplay and UI maps are enabled only while the panel is
 * open. The close handlers are attached on open and detached on close, so each open registers
 * exactly one pair.
 */
using CyvoDex.Systems;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.InputSystem;
using UnityEngine.Localization.SmartFormat.PersistentVariables;

namespace CyvoDex.Interactables
{
    public class InteractableLongTextObject : InteractableObject
    {
        [Header("Interface text content")]
        public LocalizedString title;
        public LocalizedString body;

        private LongTextUI _longTextUI;
        private PlayerControls playerControls;
        private bool isPressedActionButton;
        PauseManager pauseManager;

        protected override void Awake()
        {
            base.Awake();
            _longTextUI = FindObjectOfType<LongTextUI>();
            pauseManager = FindObjectOfType<PauseManager>();
            playerControls = new PlayerControls();
            // Hooks the panel into the inspector onClick event, so it opens only when the base
            // click gate lets onClick fire.
            onClick.AddListener(SetActiveText);
        }

        private void OnDestroy()
        {
            onClick.RemoveListener(SetActiveText);
            playerControls.Dispose();
        }

        private void SetActiveText()
        {
            // If the pause manager refuses reading mode nothing is subscribed or shown, so no
            // close handler is left waiting.
            if (!pauseManager.CanManagePause(PauseMode.ReadingMenu))
            {
                return;
            }

            playerControls.Gameplay.Interact.performed += DisabledText;
            playerControls.UI.Back.performed += DisabledText;

            pauseManager.PauseGameWithEffect(PauseMode.ReadingMenu);
            _longTextUI.SetTextContent(title, body);
            _longTextUI.gameObject.SetActive(true);

            playerControls.Gameplay.Enable();
            playerControls.UI.Enable();
        }

        /// <summary>
        /// Either action closes the panel; both handlers are removed first, so later presses do
        /// nothing until the panel opens again.
        /// </summary>
        private void DisabledText(InputAction.CallbackContext obj)
        {
            playerControls.Gameplay.Interact.performed -= DisabledText;
            playerControls.UI.Back.performed -= DisabledText;

            pauseManager.UnPauseGameWithEffect();
            _longTextUI.gameObject.SetActive(false);

            playerControls.Gameplay.Disable();
            playerControls.UI.Disable();
        }
    }
}
