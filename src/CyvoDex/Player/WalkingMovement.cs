/*
 * Moves a character-controller player every frame in Update by walking, running, jumping and
 * crouching from input. Update derives grounded state from a sphere check and weakens input in the
 * air. It switches running by multiplying or dividing speed, starts jumps and crouch height
 * changes, and applies horizontal motion and gravity in two Move calls. Walking and running each
 * keep a coroutine that measures travelled distance and plays a random footstep clip every
 * stepDistance units. A ground coroutine and a conversation delay keep jumps from repeating.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace CyvoDex.Player
{
    public class WalkingMovement : PlayerMovement
    {
        /// <summary>
        /// Layer index for the upward raycasts that block jumping and standing up.
        /// </summary>
        readonly int LAYER_CLOTH_ID = 21;
        public float speed = 12f;
        public float gravity = -9.81f;
        public float groundDistance = 0.4f;
        
        public float jumpHeight = 1f;
        public float runningMultiplier = 1.5f;
        public bool enableCrouch = true;

        public Transform groundCheck;
        public LayerMask groundMask;
        /// <summary>
        /// World units travelled between footstep clips, shared by walking and running.
        /// </summary>
        private float stepDistance = 2f;
        public float playerHeight = 2f;
        public float playerCroachHeight = 1f;
        /// <summary>
        /// Multiplier on horizontal speed and jump velocity, 1 out of water; only
        /// ApplyWaterDragForce changes it.
        /// </summary>
        private float waterDragForce = 1f;
        [SerializeField]
        private float minimumWaterDragForce = 0.2f;

        private RaycastHit hitCrouch;

        [SerializeField]
        protected bool isGrounded;
        protected bool isRunning;
        [SerializeField]
        protected bool isJumping;
        protected Vector3 currentFallingVelocity;
        [SerializeField]
        protected CharacterController controller;
        protected Coroutine walking;
        protected Coroutine running;
        protected Camera mainCamera;
        protected IEnumerator groundCoroutine;
        [SerializeField]
        protected bool userJump;
        protected bool userRun;
        protected bool userToggleRun;
        protected bool toggleRun;
        protected bool userCrouch;
        protected float acumulatedStep;
        protected Vector2 movement;
        [SerializeField]
        private bool onConversation;
        private IEnumerator conversationStopCoroutine;

        [SerializeField]
        private AudioSource audioSource;
        [SerializeField]
        private PlayerSoundsScriptableObject playerSounds;

        /// <summary>
        /// Hides the base Awake and calls it first, so playerControls exists before the run
        /// bindings are added.
        /// </summary>
        protected void Awake()
        {
            base.Awake();
            playerControls.Gameplay.Run.performed += ctx => userRun = ctx.ReadValueAsButton();
            playerControls.Gameplay.Run.canceled += ctx => userRun = false;
            playerControls.Gameplay.ToggleRun.performed += ctx => userToggleRun = ctx.ReadValueAsButton();
            playerControls.Gameplay.ToggleRun.canceled += ctx => userToggleRun = false;
        }

        private void Start()
        {
            mainCamera = GetComponentInChildren<Camera>();
        }

        private void Update()
        {
            // Clearing every input flag, not only move, also stops jumps, runs and crouches while
            // movement is disabled.
            if(!allowMovement)
            {
                userMove = Vector2.zero;
                userJump = false;
                userCrouch = false;
                userRun = false;
                userToggleRun = false;
            }

            //This is to check any ground element
            if (Physics.CheckSphere(groundCheck.position, groundDistance, groundMask, QueryTriggerInteraction.Ignore))
            {
                isGrounded = true;
            } else
            {
                isGrounded = false;
            }

            if(isGrounded)
            {
                movement = new Vector2(userMove.x, userMove.y);
            }
            else
            {
                // In the air input keeps 80% of its strength, so a full stick (0,1) moves at 0.8
                // of the grounded rate.
                movement = new Vector2(userMove.x*0.8f, userMove.y*0.8f);
            }
            

            if (isGrounded && currentFallingVelocity.y < 0)
            {
                // A small constant downward speed on the ground keeps the controller pressed down
                // instead of letting gravity build up while standing.
                currentFallingVelocity.y = -2f;
            }

            //If player stop movements
            if (movement != Vector2.zero && isGrounded)
            {
                if (isRunning)
                {
                    Running();
                }
                else
                {
                    Walking();
                }
            } else {
                // Footstep coroutines run only while grounded and moving; otherwise both are
                // stopped.
                StopMoving();
            }

            //if Player want to run
            if (userToggleRun)
            {
                // Toggle run latches: toggleRun stays on after the button is released and only
                // Walk clears it.
                toggleRun = true;
            }

            if (userRun || toggleRun)
            {
                if (isGrounded)
                {
                    // isRunning guards the multiply, so speed is scaled once: 12 becomes 18 with
                    // multiplier 1.5, and Walk divides it back to 12.
                    if (!isRunning)
                    {
                        speed *= runningMultiplier;
                        isRunning = true;
                    }
                }
            }

            // A jump needs clear headroom above the player, checked by a raycast against the layer
            // LAYER_CLOTH_ID.
            if (!onConversation && userJump && !isJumping && isGrounded 
                && !Physics.Raycast(transform.position, transform.TransformDirection(Vector3.up), out hitCrouch, playerHeight - playerCroachHeight + 0.75f, 1 << LAYER_CLOTH_ID))
            {
                // Upward speed needed to reach jumpHeight, v = sqrt(h * -2 * g * drag): h 1, g
                // -9.81 and drag 1 give about 4.43, and drag 0.5 gives about 3.13. The headroom
                // ray is playerHeight - playerCroachHeight + 0.75 long, 1.75 units with the
                // defaults.
                currentFallingVelocity.y = Mathf.Sqrt(jumpHeight * -2f * gravity*waterDragForce);
                isJumping = true;

                // The ground coroutine is what clears isJumping; the field gets a new enumerator
                // only while null.
                if (groundCoroutine == null)
                {
                    groundCoroutine = GroundCoroutine();
                }

                StartCoroutine(groundCoroutine);
            }

            // Releasing run with no toggle latched returns to walking only when grounded, so a
            // mid-air release keeps running speed until landing.
            if (!userRun && !toggleRun && isGrounded)
            {
                if (isRunning)
                {
                    Walk();
                }
            }

            //if Player want to crouch
            if (isGrounded && enableCrouch && userCrouch)
            {
                controller.height = playerCroachHeight;
            }
            else if (!Physics.Raycast(transform.position, transform.TransformDirection(Vector3.up), out hitCrouch, playerHeight - playerCroachHeight + 0.25f, 1 << LAYER_CLOTH_ID))
            {
                // Full height returns only when the upward ray, playerHeight - playerCroachHeight
                // + 0.25 long (1.25 units with the defaults), hits nothing on layer
                // LAYER_CLOTH_ID; otherwise the current height is kept.
                controller.height = playerHeight;
            }

            // A heavier load in hand slows movement: the factor is the threshold divided by the
            // weight in hands, clamped between the minimum percentage and 1, so a positive weight
            // up to the threshold moves at full speed.
            float reduceVelocityWithGunWeight = GameConstants.weightInHandsThresholdMovement / aimManager.GetWeightInHands();
            reduceVelocityWithGunWeight = Mathf.Clamp(reduceVelocityWithGunWeight, GameConstants.minimumHandsMovementPercentage, 1);


            Vector3 move = transform.right * movement.x + transform.forward * movement.y;

            // Running with no resulting move vector, such as input cleared while movement is
            // disabled, drops back to walking speed.
            if(isRunning && move.magnitude == 0)
            {
                Walk();
            }

            //ACTUAL MOVING CHARACTER
            controller.Move((move * speed) * Time.deltaTime*reduceVelocityWithGunWeight*waterDragForce);

            //GRAVITY
            currentFallingVelocity.y += gravity * Time.deltaTime;

            // Gravity is added to the falling velocity and applied in a second Move, after the
            // horizontal one.
            controller.Move(currentFallingVelocity * Time.deltaTime);

        }

        /// <summary>
        /// value is the fraction of speed removed: 0.5 leaves 0.5, 0.9 would leave 0.1 but is
        /// clamped to the minimum (0.2 by default), and negative values clamp to 1.
        /// </summary>
        public void ApplyWaterDragForce(float value)
        {
            waterDragForce = 1 - value;
            waterDragForce = Mathf.Clamp(waterDragForce, minimumWaterDragForce, 1);
        }

        /// <summary>
        /// Undoes the multiply made when running started; its callers check isRunning first, so
        /// speed returns to its base value.
        /// </summary>
        protected void Walk()
        {
            speed /= runningMultiplier;
            isRunning = false;
            toggleRun = false;
        }

        /// <summary>
        /// Stops the other gait's coroutine and starts this one only if it is not already running,
        /// so calling it every frame keeps a single coroutine alive.
        /// </summary>
        public void Walking()
        {
            if(running != null)
            {
                StopCoroutine(running);
                running = null;
            }

            if(walking == null)
            {
                walking = StartCoroutine(walk());
            }
        }

        public void Running()
        {
            if (walking != null)
            {
                StopCoroutine(walking);
                walking = null;
            }

            if (running == null)
            {
                running = StartCoroutine(Run());
            }
        }

        public void StopMoving()
        {
            if (walking != null)
            {
                StopCoroutine(walking);
                walking = null;
            }

            if (running != null)
            {
                StopCoroutine(running);
                running = null;
            }
        }

        public bool UserIsRunning()
        {
            return isRunning;
        }

        /// <summary>
        /// Adds the distance moved since the previous frame until stepDistance is reached, then
        /// resets and plays a clip; acumulatedStep is shared with Run, so switching gait keeps step
        /// progress.
        /// </summary>
        private IEnumerator walk()
        {
            var lastFramePos = transform.position;

            while (true)
            {
                if (acumulatedStep < stepDistance)
                {
                    acumulatedStep += Vector3.Distance(transform.position, lastFramePos);
                    lastFramePos = transform.position;
                }
                else
                {
                    acumulatedStep = 0;
                    PlayWalkClip();
                }

                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// isJumping stays true for at least 0.5 s and then until jump input is released, so
        /// holding jump cannot start a new jump on landing.
        /// </summary>
        private IEnumerator GroundCoroutine()
        {
            yield return new WaitForSeconds(0.5f);

            while (userJump)
            {
                yield return new WaitForEndOfFrame();
            }

            isJumping = false;
            groundCoroutine = null;
        }

        /// <summary>
        /// Same step counting as walk, but it plays the running clip set.
        /// </summary>
        private IEnumerator Run()
        {
            var lastFramePos = transform.position;

            while (true)
            {
                if (acumulatedStep < stepDistance)
                {
                    acumulatedStep += Vector3.Distance(transform.position, lastFramePos);
                    lastFramePos = transform.position;
                }
                else
                {
                    acumulatedStep = 0;
                    PlayRunClip();
                }

                yield return new WaitForEndOfFrame();
            }
        }

        public void OnConversationStart()
        {
            onConversation = true;
            StopCoroutineIfRunning();
        }

        /// <summary>
        /// Jumping stays blocked for 0.5 s after a conversation ends; a new conversation in that
        /// window cancels the pending reset.
        /// </summary>
        public void OnConversationEnd()
        {
            StopCoroutineIfRunning();
            conversationStopCoroutine = DelayOnConversationFalse();
            StartCoroutine(conversationStopCoroutine);
        }

        private void StopCoroutineIfRunning()
        {
            if (conversationStopCoroutine != null)
            {
                StopCoroutine(conversationStopCoroutine);
                conversationStopCoroutine = null;
            }
        }

        private IEnumerator DelayOnConversationFalse()
        {
            yield return new WaitForSeconds(0.5f);
            onConversation = false;
        }

        private void PlayWalkClip()
        {
            // Random.Range with integers excludes the upper bound, so the index covers the whole
            // list; the list needs at least one clip.
            AudioClip clip = playerSounds.walkingSounds[Random.Range(0, playerSounds.walkingSounds.Count)];
            audioSource.PlayOneShot(clip);
        }

        private void PlayRunClip()
        {
            AudioClip clip = playerSounds.runningSounds[Random.Range(0, playerSounds.runningSounds.Count)];
            audioSource.PlayOneShot(clip);
        }


    }
}
