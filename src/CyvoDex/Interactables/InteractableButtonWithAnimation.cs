/*
 * Plays a press animation on a clickable object. A click passes the same cooldown gate as the base
 * interactable, fires onClick, and hides the prompt and the outline. It then starts a coroutine
 * that pushes the object along one world axis and brings it back. The collider stays off for the
 * whole motion, so the object cannot be hovered or clicked again mid-animation. The cooldown and
 * the press animation run as separate coroutines and neither waits for the other.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace CyvoDex.Interactables
{
    public class InteractableButtonWithAnimation : InteractableObject
    {
        public AxisToMove axisToMove;
        public float distance;
        public float timeAnimation = 1f;

        private Vector3 originalPosition;
        private Collider buttonCollider;

        /// <summary>
        /// Hides the base Awake rather than overriding it, so it calls base.Awake() itself to keep
        /// the shared canvas manager and outline setup before caching the collider the animation
        /// needs.
        /// </summary>
        protected new void Awake()
        {
            base.Awake();
            buttonCollider = GetComponent<Collider>();
        }

        public override void OnClick()
        {
            if (timeToRepeat == 0 || cooldown == false)
            {
                onClick.Invoke();
                canvasManager.HideInteract();
                
                if (disableOutlineOnClick)
                {
                    if (timeToRepeat != 0) DeactivateOutlines(); else DestroyOutlines();
                }

                if (timeToRepeat != 0)
                {
                    cooldown = true;
                    StartCoroutine(RepeatCoroutine());
                }

                // The press animation starts on every accepted click, whether or not a cooldown
                // was started above.
                StartCoroutine(ButtonAnimation());
            }
        }

        /// <summary>
        /// Without a collider the whole animation is skipped. With timeAnimation = 1 the object
        /// tweens out by distance over 0.5 s, waits 0.5 s, starts the 0.5 s tween back, and gets
        /// its collider back after another 0.5 s, 1 s in total.
        /// </summary>
        protected IEnumerator ButtonAnimation()
        {
            if (buttonCollider != null)
            {
                // The start position is captured before moving, so the return tween targets it
                // exactly whatever the sign of distance.
                originalPosition = transform.position;
                buttonCollider.enabled = false;

                switch (axisToMove)
                {
                    case AxisToMove.X:
                        transform.DOMoveX(transform.position.x + distance, timeAnimation / 2, false);
                        yield return new WaitForSeconds(timeAnimation / 2);
                        transform.DOMoveX(originalPosition.x, timeAnimation / 2, false);
                        break;
                    case AxisToMove.Y:
                        transform.DOMoveY(transform.position.y + distance, timeAnimation / 2, false);
                        yield return new WaitForSeconds(timeAnimation / 2);
                        transform.DOMoveY(originalPosition.y, timeAnimation / 2, false);
                        break;
                    case AxisToMove.Z:
                        transform.DOMoveZ(transform.position.z + distance, timeAnimation / 2, false);
                        yield return new WaitForSeconds(timeAnimation / 2);
                        transform.DOMoveZ(originalPosition.z, timeAnimation / 2, false);
                        break;
                }

                yield return new WaitForSeconds(timeAnimation / 2);
                buttonCollider.enabled = true;
            }

        }

    }
}
