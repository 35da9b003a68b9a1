/*
 * Collects movement input for the player. Its own input-actions instance writes the Move value
 * into userMove and resets it to zero on release. Its gameplay map is enabled and disabled with
 * the component. Subclasses read userMove and honour allowMovement, which DisableMovement and
 * EnableMovement toggle.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace CyvoDex.Player
{
    public class PlayerMovement : MonoBehaviour
    {
        public AimManager aimManager;

        protected Vector2 userMove = new Vector2(0, 0);
        protected PlayerControls playerControls;
        protected bool allowMovement = true;

        /// <summary>
        /// Unity runs Awake before OnEnable, so playerControls exists by the time OnEnable enables
        /// its gameplay map.
        /// </summary>
        protected void Awake()
        {
            aimManager = FindObjectOfType<AimManager>();
            playerControls = new PlayerControls();
            playerControls.Gameplay.Move.performed += ctx => userMove = ctx.ReadValue<Vector2>();
            playerControls.Gameplay.Move.canceled += ctx => userMove = Vector2.zero;
        }

        public void DisableMovement()
        {
            allowMovement = false;
        }

        public void EnableMovement()
        {
            allowMovement = true;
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
