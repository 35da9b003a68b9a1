/*
 * Lets the player click an in-world screen to enter a focused mode: the game pauses, the camera
 * tweens to playerPosition, and once there the main canvas renders through uiCamera and a button
 * can be selected. Back or ExitScreen unpauses, tweens the camera back to its pose at entry and
 * re-enables aiming and movement when that tween ends. Tweens use SetUpdate(true), so they are not
 * slowed by Time.timeScale.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using CyvoDex.Player;
using CyvoDex.Systems;
using UnityEngine.InputSystem;
using UnityEngine.EventSystems;

namespace CyvoDex.Interactables {
    public class DisplayInteraction : InteractableObject {

        [SerializeField] private GameObject primaryButtonWhenFocus;

        /// <summary>
        /// Seconds each camera tween takes, both in and out.
        /// </summary>
        private float timeToMove = 1f;
        private Vector3 playerInitialPosition;
        private Quaternion playerInitialRotation;
        public Transform playerPosition;
        /// <summary>
        /// Pose of playerPosition cached once in Awake; moving playerPosition later doesn't change
        /// the focus target.
        /// </summary>
        private Vector3 playerPcPosition;
        private Quaternion playerPcRotation;

        // Variables from screenMode
        public Camera uiCamera;
        public Canvas screenCanvas;
        public CanvasGroup canvasGroup;
        protected Camera mainUICamera;
        protected Canvas mainCanvas;
        private AimManager aimManager;
        private WalkingMovement player;
        protected PostProcessingManager postProcessingManager;
        public bool screenMode;

        // Events
        public GameEvent OnPlayerEnterScreenGE;
        public GameEvent OnPlayerExitScreenGE;

        // Others
        protected PlayerDeviceManager playerDeviceManager;
        /// <summary>
        /// True from the end of the focus tween until ExitScreen.
        /// </summary>
        protected bool inUse;
        /// <summary>
        /// Canvas enabled state saved by OnPlayerEnterScreen and put back by OnPlayerExitScreen.
        /// </summary>
        private bool previousCanvasStatus;

        // Controls
        private PlayerControls playerControls;

        private PauseManager pauseManager;

        protected virtual void Awake() {
            base.Awake();
            
            pauseManager = FindObjectOfType<PauseManager>();
            aimManager = FindObjectOfType<AimManager>();
            player = FindObjectOfType<WalkingMovement>();
            postProcessingManager = FindObjectOfType<PostProcessingManager>();
            playerDeviceManager = FindObjectOfType<PlayerDeviceManager>();

            // Own PlayerControls instance whose UI map is enabled with this component and disposed
            // on destroy.
            playerControls = new PlayerControls();
            playerControls.UI.Back.performed += ctx => OnBack();

            // The inherited canvasManager's Canvas is the one whose world camera is swapped for
            // uiCamera.
            mainCanvas = canvasManager.GetComponent<Canvas>();
            mainUICamera = mainCanvas.worldCamera;
            playerPcPosition = playerPosition.position;
            playerPcRotation = playerPosition.rotation;
        }

        private void OnEnable() {
            playerControls.UI.Enable();
        }

        private void OnDisable() {
            playerControls.UI.Disable();
        }

        private void OnDestroy() {
            playerControls.Dispose();
        }

        private void Update() {
            if (screenMode && playerDeviceManager.currentDevice == PlayerDevices.KEYBOARD) {
                SetCursor(true);
            }
        }

        /// <summary>
        /// After unpausing, re-enables the screen's raycaster only if the focus tween had finished.
        /// </summary>
        public virtual void OnGameResumed() {
            if (inUse) {
                SetCanvas(true);
            }
        }

        #region Screen mode
        /// <summary>
        /// Ignored until inUse, so Back during the entering tween or outside screen mode does
        /// nothing.
        /// </summary>
        private void OnBack() {
            if (!inUse) {
                return;
            }
            ExitScreen();
        }

        public override void OnHover() {
            if (!screenMode) {
                base.OnHover();
            }
        }

        /// <summary>
        /// EnterScreen may return early when the pause isn't granted, yet base.OnClick and OnExit
        /// still run.
        /// </summary>
        public override void OnClick() {
            base.OnClick();
            EnterScreen();
			OnExit();
        }

        /// <summary>
        /// Only acts when not in use; FocusPlayer sets inUse before raising the enter event, so a
        /// display hearing its own event keeps its canvas.
        /// </summary>
        public void OnPlayerEnterScreen() {
            if (!inUse) {
                previousCanvasStatus = screenCanvas.enabled;
                screenCanvas.enabled = false;
                canvasGroup.interactable = false;
            }
        }

        /// <summary>
        /// Restores the saved state unconditionally; before any enter event the saved value is
        /// false, which disables the canvas.
        /// </summary>
        public void OnPlayerExitScreen() {
            screenCanvas.enabled = previousCanvasStatus;
        }

        protected virtual void EnterScreen() {
            // Entering is refused if the pause manager won't grant InGameCanvas mode, leaving
            // everything unchanged.
            if (!pauseManager.CanManagePause(PauseMode.InGameCanvas)) {
                return;
            }
            pauseManager.PauseGame(PauseMode.InGameCanvas);
            Debug.Log("entering screen");

            screenCanvas.enabled = true;
            canvasGroup.interactable = true;
            playerInitialPosition = Camera.main.transform.position;
            playerInitialRotation = Camera.main.transform.rotation;
            screenMode = true;

            SetCursor(true);
            FocusPlayer();
            SetCanvas(true);
        }

        public virtual void ExitScreen() {
            // Reverses EnterScreen: camera swap, cursor and canvas are reset at once, while aiming
            // and movement wait for the ExitPlayer tween.
            pauseManager.UnPauseGameWithEffect();
            screenMode = false;
            uiCamera.enabled = false;
            inUse = false;
            SetCursor(false);
            mainCanvas.worldCamera = mainUICamera;
            ExitPlayer();
            screenCanvas.enabled = false;
            OnPlayerExitScreenGE.Raise();
            EventSystem.current.SetSelectedGameObject(null);
        }

        protected virtual void SetCursor(bool visible) {
            Cursor.lockState = visible ? CursorLockMode.Confined : CursorLockMode.Locked;
            Cursor.visible = visible;
        }

        /// <summary>
        /// Only toggles the raycaster when disabling; aiming and movement are restored by
        /// ExitPlayer, not here.
        /// </summary>
        public virtual void SetCanvas(bool enabled) {
            screenCanvas.GetComponent<GraphicRaycaster>().enabled = enabled;
            if (enabled) {
                aimManager.Deactivate();
                player.GetComponent<CharacterController>().enabled = false;
                player.enabled = false;
            }
        }

        protected virtual void FocusPlayer()
        {
            Camera.main.transform.DOMove(playerPcPosition, timeToMove).SetUpdate(true);
            Camera.main.transform.DORotate(playerPcRotation.eulerAngles, timeToMove).SetUpdate(true).OnComplete(() =>
            {
                uiCamera.enabled = true;
                inUse = true;
                OnPlayerEnterScreenGE.Raise();
                // From here the main canvas renders through uiCamera until ExitScreen restores
                // mainUICamera.
                mainCanvas.worldCamera = uiCamera;
                if (primaryButtonWhenFocus != null)
                {
                    SetSelectedGameObject(primaryButtonWhenFocus);
                }
            });
        }

        protected virtual void ExitPlayer()
        {
            // Returns the camera to the pose saved in EnterScreen; aiming and movement resume only
            // when the rotation finishes.
            Camera.main.transform.DOMove(playerInitialPosition, timeToMove).SetUpdate(true);
            Camera.main.transform.DORotate(playerInitialRotation.eulerAngles, timeToMove).SetUpdate(true).OnComplete(() =>
            {
                aimManager.Activate();
                player.enabled = true;
                player.GetComponent<CharacterController>().enabled = true;
            });
        }

        protected void SetSelectedGameObject(GameObject objectToSelect)
        {
            StartCoroutine(SetSelectedGameObjectCoroutine(objectToSelect));
        }

        /// <summary>
        /// Real-time wait, so it still elapses while the game is paused.
        /// </summary>
        private IEnumerator SetSelectedGameObjectCoroutine(GameObject objectToSelect)
        {
            yield return new WaitForSecondsRealtime(0.2f);
            EventSystem.current.SetSelectedGameObject(objectToSelect);
        }
        #endregion
    }
}
