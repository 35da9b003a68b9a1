/*
 * Drives a guided interactable whose idle outline fades with the player's distance and pulses over
 * time. A coroutine started on each enable recomputes a distance factor and a ping-pong factor
 * every frame. While the object is idle, it multiplies both into the alpha of the guided outline
 * and fill colours. Hovering switches to fixed hover colours, and exit restores the idle ones. The
 * outline stays enabled through hover and exit. The camera tagged as main supplies the player
 * position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CyvoDex.Interactables
{
    public class InteractableGuidedObject : InteractableObject
    {
        /// <summary>
        /// World-unit radius within which the idle outline can be seen; zero turns the distance
        /// fade off and leaves percentage at its last value, 1 at first.
        /// </summary>
        [SerializeField]
        private float fadeDistance = 10;

        protected Camera player;
        protected float distance;
        protected float percentage = 1;
        protected float pingPongAnimation = 1;
        protected int pingPongDirection = 1;
        protected IEnumerator pingPongCoroutine;

        protected override void Awake()
        {
            base.Awake();
            player = Camera.main;
        }

        /// <summary>
        /// Any earlier loop is stopped first, so re-enabling never leaves two loops both advancing
        /// the ping-pong value.
        /// </summary>
        private void OnEnable()
        {
            if (pingPongCoroutine != null)
            {
                StopCoroutine(pingPongCoroutine);
                pingPongCoroutine = null;
            }

            pingPongCoroutine = CheckColorCoroutine();
            StartCoroutine(pingPongCoroutine);
        }

        private IEnumerator CheckColorCoroutine()
        {
            while (true)
            {
                if (fadeDistance != 0)
                {
                    // Lerp clamps its factor, so percentage is the remaining distance clamped to
                    // 0..1: with fadeDistance 10, a player 9.5 units away gives 0.5, 9 units or
                    // closer gives 1, and 10 or more gives 0, so the fade happens only in the last
                    // unit before the edge.
                    distance = fadeDistance - Vector3.Distance(transform.position, player.transform.position);
                    percentage = Mathf.Lerp(0, 1, distance);
                }


                // Advances 0.5 per second, so one sweep between 0 and 1 takes about two seconds;
                // crossing either bound clamps the value and reverses direction.
                pingPongAnimation += Time.deltaTime * 0.5f * pingPongDirection;

                if (pingPongAnimation < 0)
                {
                    pingPongAnimation = 0;
                    pingPongDirection *= -1;
                }
                else if (pingPongAnimation > 1)
                {
                    pingPongAnimation = 1;
                    pingPongDirection *= -1;
                }

                // Idle colours are reapplied each frame only while idle, so the hover colours set
                // by OnHover are not overwritten.
                if (status == InteractableStatus.IDLE)
                {
                    ApplyIdleColorsToOutline();
                }

                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Skips base.Start, so the base step that switches the outline off is not run; the outline
        /// only receives its idle colours.
        /// </summary>
        protected override void Start()
        {
            ApplyIdleColorsToOutline();
        }

        protected void ApplyHoverColorsToOutline()
        {
            outline.OutlineParameters.Color = outlineColors.interactableGuidedHoverColor;
            outline.OutlineParameters.FillPass.SetColor("_PublicColor", outlineColors.interactableGuidedHoverFillColor);
        }

        protected void ApplyIdleColorsToOutline()
        {
            outline.OutlineParameters.Color = ApplyPercentage(outlineColors.interactableGuidedColor);
            outline.OutlineParameters.FillPass.SetColor("_PublicColor", ApplyPercentage(outlineColors.interactableGuidedFillColor));
        }


        /// <summary>
        /// Scales only alpha: a colour with alpha 0.8 at percentage 0.5 and ping-pong 0.5 ends at
        /// alpha 0.2. Color is a struct, so the colour asset itself is not changed.
        /// </summary>
        protected Color ApplyPercentage(Color temp)
        {
            temp.a = temp.a * percentage * pingPongAnimation;
            return temp;
        }

        /// <summary>
        /// Unlike the base OnExit, does not turn the outline off; it only restores the idle colours.
        /// </summary>
        public override void OnExit()
        {
            onExit.Invoke();

            status = InteractableStatus.IDLE;

            if (showToolTip != null)
            {
                StopCoroutine(showToolTip);
                showToolTip = null;
            }

            canvasManager.HideInteract();

            if (useOutline)
            {
                ApplyIdleColorsToOutline();
            }
        }

        /// <summary>
        /// Unlike the base OnHover there is no cooldown gate and no ActivateOutlines call; hovering
        /// only swaps to the hover colours.
        /// </summary>
        public override void OnHover()
        {
            onHover.Invoke();

            status = InteractableStatus.HOVER;

            if (showToolTip == null)
            {
                showToolTip = ShowToolTipCoroutine();
                StartCoroutine(showToolTip);
            }

            if (useOutline)
            {
                //Change the color of the outline OnHover
                ApplyHoverColorsToOutline();
            }
        }

        [ContextMenu("OnClick Guided")]
        public override void OnClick()
        {
            // Here the prompt is hidden only for repeatable objects; a one-shot click leaves it
            // for OnExit to hide.
            if (timeToRepeat == 0 || cooldown == false)
            {
                onClick.Invoke();

                if (disableOutlineOnClick)
                {
                    outline.enabled = false;
                }

                if (timeToRepeat != 0)
                {
                    canvasManager.HideInteract();
                    cooldown = true;
                    StartCoroutine(RepeatCoroutine());
                }
            }
        }
    }
}
