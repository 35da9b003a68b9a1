using UnityEngine;

namespace CyvoDex.Player
{
    /// <summary>
    /// This manager was built to control the different types of input and player controll
    /// In this way it's possible to support different types of player somement styles
    /// such as car driving, first person movement, and etc
    /// </summary>
    public class PlayerMovementManager : MonoBehaviour
    {
        [SerializeField]
        private PlayerMovement currentMovement;
        [SerializeField]
        private WalkingMovement walkingMovement;

        /// <summary>
        /// Returns control to walking from whatever movement is current, turning the old one off
        /// first.
        /// </summary>
        public void ReleaseCurrentPlayerMovement()
        {
            currentMovement.enabled = false;
            currentMovement = walkingMovement;
            currentMovement.enabled = true;
        }

        public PlayerMovement GetWalkingMovement()
        {
            return walkingMovement;
        }

        /// <summary>
        /// This function is necessary because the main controller uses an object
        /// to handle player IK to animate when the player has a weapon. We need to 
        /// let this object know what is the current object that can be used to handle IK 
        /// Because this object is not the same for walking or vehicle movement
        /// </summary>
        public void SetAimManagerPlayerBody(Transform playerBody)
        {
            // Reaches the aim manager through the current movement, so it must be set on whichever
            // movement is active.
            currentMovement.aimManager.playerBody = playerBody;
        }

        /// <summary>
        /// To be used by other scripts that allows the player to control another entity like a vehicle
        /// </summary>
        public void SetNewPlayerMovement(PlayerMovement newPlayerMovement)
        {
            // Turns off the old movement but does not enable the new one; the caller has to enable
            // it.
            currentMovement.enabled = false;
            currentMovement = newPlayerMovement;
        }

        /// <summary>
        /// Pause and resume only toggle the current movement, so the input bound to it stops and
        /// starts with it.
        /// </summary>
        public void OnGamePaused()
        {
            currentMovement.enabled = false;
        }

        public void OnGameResume()
        {
            currentMovement.enabled = true;
        }
    }
}
