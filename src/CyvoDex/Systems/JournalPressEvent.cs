/*
 * Raises inspector-assigned events when the Journal input action is performed or canceled. Awake
 * builds the input wrapper and hooks both callbacks, which must happen before OnEnable turns the
 * Gameplay map on; OnDisable turns the map off, so no events fire while the component is disabled.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

namespace CyvoDex.Systems
{
    public class JournalPressEvent : MonoBehaviour
    {
        [SerializeField] private UnityEvent onKeyPressed;
        [SerializeField] private UnityEvent onKeyCanceled;
        [SerializeField] private bool triggerJustOnce;
        private PlayerControls playerControls;
        private bool triggered;

        protected void Awake()
        {
            playerControls = new PlayerControls();
            playerControls.Gameplay.Journal.performed += ctx => OnKeyPressed();
            playerControls.Gameplay.Journal.canceled += ctx => OnKeyCanceled();
        }

        private void OnKeyPressed()
        {
            // triggerJustOnce blocks only repeat presses; the canceled event still fires every
            // time.
            if (triggered && triggerJustOnce)
                return;

            triggered = true;
            onKeyPressed.Invoke();
        }

        private void OnKeyCanceled()
        {
            onKeyCanceled.Invoke();
        }

        private void OnEnable()
        {
            playerControls.Gameplay.Enable();
        }

        private void OnDisable()
        {
            playerControls.Gameplay.Disable();
        }
    }
}
