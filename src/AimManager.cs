/*
 * Turns look input into camera pitch and body yaw, and casts a ray from this transform each
 * physics step to pick up Picker objects or to hover and click InteractableObject components.
 * Input callbacks registered by RefreshListeners only write flag fields. Update reads those flags
 * to rotate the view, start a throw, drop a held object or raise grab and interact requests, and
 * FixedUpdate consumes the requests during its raycast and then clears them. Holding runs from
 * GrabObject, through a throw or a drop, to CancelGrab, which allows grabbing again only after the
 * grab button is released. Nothing runs until Start's delay ends or Activate sets running.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;
using CyvoDex.Interactables;
using CyvoDex.UI;


public class AimManager : MonoBehaviour
{
    public Transform playerBody;

    /// <summary>
    /// Camera pitch in degrees, built up from vertical look input and kept within -90 to 90.
    /// </summary>
    private float xRotation = 0f;
    /// <summary>
    /// Scales only the horizontal (yaw) look speed; set through SetRotateSpeedFactor.
    /// </summary>
    private float rotateSpeedFactor = 1f;
    /// <summary>
    /// Look movement from the last Update, expressed in world space along this transform's right
    /// and up axes; a throw adds a forward push, and OnDropObject hands the value out.
    /// </summary>
    private Vector3 currentForce = Vector3.zero;
   
    //Input Related
    protected PlayerControls playerControls;
    /// <summary>
    /// Raw look delta from the Look action, reset to zero when the action is canceled.
    /// </summary>
    protected Vector2 userLook = Vector2.zero;
    protected bool userThrow;
    protected bool userGrab;
    public bool userInteract;

    /// <summary>
    /// Requests raised by Update and consumed by the next FixedUpdate, which resets both after its
    /// raycast.
    /// </summary>
    protected bool tryToGrab;
    protected bool tryToInteract;
    /// <summary>
    /// Set after a click so that holding interact fires OnClick only once; cleared when the
    /// interact action is canceled.
    /// </summary>
    protected bool alreadyInteracted;

    [SerializeField]
    private bool isHolding;
    public bool isThrowing;

    protected Picker objectPicked;
    protected Picker lastObjectLooked;
    protected InteractableObject lastInteractable;

    public float throwingForce;
    public Hand hand;

    protected PlayerDeviceManager playerDeviceManager;

    /// <summary>
    /// Kept so that a running throw can be stopped by CancelThrow or replaced by a new one.
    /// </summary>
    protected IEnumerator throwingCoroutine;
    protected bool controlsLoaded = false;

    [SerializeField]
    private float grabbingDistance = 3f;

    [SerializeField]
    public float interactDistance = 2f;

    public bool grabReady = true;
    /// <summary>
    /// When false, FixedUpdate skips interactable checks; toggled by CanInteract and CantInteract.
    /// </summary>
    private bool interactReady = true;

    private Crosshair crosshair;

    /// <summary>
    /// The delegates are stored so RemoveListeners can unsubscribe the same instances; a fresh
    /// lambda would not match and would stay attached.
    /// </summary>
    private System.Action<InputAction.CallbackContext> throwPerformedHandler, throwCanceledHandler;
    private System.Action<InputAction.CallbackContext> grabPerformedHandler, grabCanceledHandler;
    private System.Action<InputAction.CallbackContext> interactPerformedHandler, interactCanceledHandler;
    private System.Action<InputAction.CallbackContext> lookPerformedHandler, lookCanceledHandler;

    private ThrowCanvas throwCanvas;
    public float droppingForce = 40f;
    public Vector3 handPosition = Vector3.zero;
    public float handSpeed = 5f;

    private bool running = true;
    /// <summary>
    /// Records whether the current handlers were bound swapped, so RemoveListeners detaches them
    /// from the right actions even after the setting changes.
    /// </summary>
    private bool listenersInverted;

    private void Awake()
    {
        // Input is ignored until Start has waited out its delay or Activate is called.
        running = false;
        playerDeviceManager = FindObjectOfType<PlayerDeviceManager>();
        crosshair = FindObjectOfType<Crosshair>();
        throwCanvas = FindObjectOfType<ThrowCanvas>();
    }

    IEnumerator Start()
    {
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        // Without a loaded savegame no PlayerControls exist yet, so the input fields keep their
        // defaults until OnSavegameLoaded is called.
        if (SettingsManager.Instance.isSavegameLoaded)
        {
            OnSavegameLoaded();
        }
        // The 1.5 second wait keeps Update and FixedUpdate inactive right after the scene starts.
        yield return new WaitForSeconds(1.5f);
        running = true;
    }

    public void OnSavegameLoaded()
    {
        RefreshListeners();   
    }

    private void UserLookPerformed(InputAction.CallbackContext context)
    {
        userLook = context.ReadValue<Vector2>();
    }

    private void UserLookCanceled(InputAction.CallbackContext context)
    {
        userLook = Vector2.zero;
    }

    private void UserGrabPerformed(InputAction.CallbackContext context)
    {
        userGrab = context.ReadValueAsButton();
    }

    private void UserGrabCanceled(InputAction.CallbackContext context)
    {
        userGrab = false;
    }

    private void UserThrowPerformed(InputAction.CallbackContext context)
    {
        userThrow = context.ReadValueAsButton();
    }

    private void UserThrowCanceled(InputAction.CallbackContext context)
    {
        userThrow = false;
    }

    private void UserInteractPerformed(InputAction.CallbackContext context)
    {
        userInteract = context.ReadValueAsButton();
    }

    private void UserInteractCanceled(InputAction.CallbackContext context)
    {
        userInteract = false;
        // Releasing interact rearms it, so the next press can produce another click.
        alreadyInteracted = false;
    }

    protected void RemoveListeners()
    {
        playerControls.Gameplay.Look.performed -= lookPerformedHandler;
        playerControls.Gameplay.Look.canceled -= lookCanceledHandler;

        // Each branch unsubscribes the handlers from the actions that the last RefreshListeners
        // bound them to, whatever invertedControls holds now.
        if (!listenersInverted)
        {
            playerControls.Gameplay.Throw.performed -= throwPerformedHandler;
            playerControls.Gameplay.Throw.canceled -= throwCanceledHandler;
            playerControls.Gameplay.Grab.performed -= grabPerformedHandler;
            playerControls.Gameplay.Grab.canceled -= grabCanceledHandler;
        }
        else
        {
            playerControls.Gameplay.Grab.performed -= throwPerformedHandler;
            playerControls.Gameplay.Grab.canceled -= throwCanceledHandler;
            playerControls.Gameplay.Throw.performed -= grabPerformedHandler;
            playerControls.Gameplay.Throw.canceled -= grabCanceledHandler;
        }
        playerControls.Gameplay.Interact.performed -= interactPerformedHandler;
        playerControls.Gameplay.Interact.canceled -= interactCanceledHandler;
    }

    public void SetRotateSpeedFactor(float speedFactor)
    {
        rotateSpeedFactor = speedFactor;
    }

    public void RefreshListeners() 
    {
        // Handlers are removed from the previous PlayerControls instance before a new one replaces
        // it; on the first call there is nothing to remove.
        if(controlsLoaded) 
        {
            RemoveListeners();
        }

        playerControls = new PlayerControls();
        playerControls.Gameplay.Enable();

        playerControls.Gameplay.Look.performed += lookPerformedHandler = (ctx) => UserLookPerformed(ctx);
        playerControls.Gameplay.Look.canceled += lookCanceledHandler = (ctx) => UserLookCanceled(ctx);

        // With inverted controls the Throw action drives grabbing and the Grab action drives
        // throwing; the rest of the class only sees userGrab and userThrow.
        if (!SettingsManager.Instance.gameSettings.invertedControls)
        {
            playerControls.Gameplay.Throw.performed += throwPerformedHandler = (ctx) => UserThrowPerformed(ctx);
            playerControls.Gameplay.Throw.canceled += throwCanceledHandler = (ctx) => UserThrowCanceled(ctx);
            playerControls.Gameplay.Grab.performed += grabPerformedHandler = (ctx) => UserGrabPerformed(ctx);
            playerControls.Gameplay.Grab.canceled += grabCanceledHandler = (ctx) => UserGrabCanceled(ctx);
        }
        else
        {
            playerControls.Gameplay.Throw.performed += grabPerformedHandler = (ctx) => UserGrabPerformed(ctx);
            playerControls.Gameplay.Throw.canceled += grabCanceledHandler = (ctx) => UserGrabCanceled(ctx);
            playerControls.Gameplay.Grab.performed += throwPerformedHandler = (ctx) => UserThrowPerformed(ctx);
            playerControls.Gameplay.Grab.canceled += throwCanceledHandler = (ctx) => UserThrowCanceled(ctx);
        }

        playerControls.Gameplay.Interact.performed += interactPerformedHandler = (ctx) => UserInteractPerformed(ctx);
        playerControls.Gameplay.Interact.canceled += interactCanceledHandler = (ctx) => UserInteractCanceled(ctx);

        // Saved after binding so that RemoveListeners matches the layout actually in use.
        listenersInverted = SettingsManager.Instance.gameSettings.invertedControls;
        controlsLoaded = true;
    }

    void OnDisable()
    {
        // playerControls is null until RefreshListeners runs, so enabling or disabling before then
        // does nothing.
        if(playerControls != null)
        {
            playerControls.Gameplay.Disable();
        }
    }

    void OnEnable()
    {
        if (playerControls != null)
        {
            playerControls.Gameplay.Enable();
        }
    }

    void Update()
    {
        if (!running) { return; }

        float xAxisValue = 0f;
        float yAxisValue = 0f;

        // Heavier held objects slow turning. With an empty hand GetWeightInHands returns 0, and
        // for a positive threshold float division gives infinity, which the clamp caps at 1. For
        // example, a threshold of 10 and a mass of 20 give 0.5, raised to the minimum percentage
        // if that is larger.
        float weightRotationFactor = GameConstants.weightInHandsThresholdRotation / GetWeightInHands();
        weightRotationFactor = Mathf.Clamp(weightRotationFactor, GameConstants.minimumHandsRotationPercentage, 1f);

        // Only the detected device's sensitivity applies; for any other device both axes stay 0
        // and the view does not move.
        if (playerDeviceManager.currentDevice == PlayerDevices.KEYBOARD)
        {
            xAxisValue = userLook.x * SettingsManager.Instance.gameSettings.mouseSensitivity * Time.deltaTime * weightRotationFactor * rotateSpeedFactor;
            yAxisValue = userLook.y * SettingsManager.Instance.gameSettings.mouseSensitivity * Time.deltaTime * weightRotationFactor;
        }
        if (playerDeviceManager.currentDevice == PlayerDevices.CONTROLLER)
        {
            xAxisValue = userLook.x * SettingsManager.Instance.gameSettings.gamePadSensitivity * Time.deltaTime * weightRotationFactor * rotateSpeedFactor;
            yAxisValue = userLook.y * SettingsManager.Instance.gameSettings.gamePadSensitivity * Time.deltaTime * weightRotationFactor;
        }

        xRotation -= yAxisValue;
        // Pitch is clamped so the view cannot flip past straight up or down; yaw turns the body
        // instead and has no limit.
        xRotation = Mathf.Clamp(xRotation, -90f, 90f);

        transform.localRotation = Quaternion.Euler(xRotation, 0f, 0f);
        playerBody.Rotate(Vector3.up * xAxisValue);
        currentForce = xAxisValue * transform.right + yAxisValue * transform.up;

        // A timescale of zero blocks throwing, dropping and new requests, while the view can still
        // rotate.
        if (Time.timeScale > 0)
        {
            // The branches are exclusive and ordered: a throw wins over a drop, a drop over a grab
            // request, and interact is raised only when none of them applies. Every branch
            // requires that no throw is in progress.
            if (userThrow && isHolding && !isThrowing)
            {
                if (throwingCoroutine != null)
                {
                    StopCoroutine(throwingCoroutine);
                }
                // Any earlier coroutine is stopped first so that only one throw runs at a time.
                throwingCoroutine = ThrowingCoroutine();
                StartCoroutine(throwingCoroutine);
            }
            else if (!userGrab && isHolding && !isThrowing)
            {
                // Releasing grab while holding drops the object without a throw, so an object
                // stays held only while grab remains pressed.
                if (objectPicked != null)
                {
                    objectPicked.OnStopGrabbing(false);
                    objectPicked = null;
                }
            }
            else if (userGrab && !isHolding && !isThrowing)
            {
                tryToGrab = true;
            }
            else if (userInteract  && !alreadyInteracted && !isHolding && !isThrowing) {
                tryToInteract = true;
            }   
        }

        // A point DistancesFromHand.other units ahead of this transform along its forward axis.
        handPosition = transform.position + (transform.forward * DistancesFromHand.other);
    }

    public void FixedUpdate()
    {
        if (!running) { return; }
        RaycastHit hit;
        // Bit mask of the four named layers, inverted below so the ray hits every layer except
        // those.
        int mask = 1 << LayerMask.NameToLayer("Player") | 1 << LayerMask.NameToLayer("NoPlayerCollision") | 
            1 << LayerMask.NameToLayer("PlayerCollision") | 1 << LayerMask.NameToLayer("Shelving");
        mask = ~mask;

        // While something is held, no ray is cast and any hover state is released.
        if (!isHolding)
        {
            if (Physics.Raycast(transform.position, transform.forward, out hit, grabbingDistance, mask))
            {
                // Both checks run, so an object with both a Picker and an InteractableObject gets
                // both hovers. The short-circuit skips TryToGrabObject when grabReady is false and
                // skips TryToInteractWithObject when interactReady is false. Hover state is
                // released only if neither check accepted the hit.
                bool hasNotEnteredGrab = !grabReady || !TryToGrabObject(hit.collider.gameObject);
                bool hasNotEnteredInteract = !interactReady || !TryToInteractWithObject(hit);
                if (hasNotEnteredGrab && hasNotEnteredInteract)
                {
                    FreeInteractions();
                }
            }
            else
            {
                FreeInteractions();
            }
        }
        else
        {
            FreeInteractions();
        }

        // Requests last one physics step; if FixedUpdate runs several times in a frame, only the
        // first run sees them.
        tryToGrab = false;
        tryToInteract = false;
    }

    /// <summary>
    /// Coroutine that controls the force you throw an object
    /// </summary>
    private IEnumerator ThrowingCoroutine()
    {
        // The charge is the time the throw button is held, shown on the throw canvas each frame.
        float userAccumulativeForce = 0;
        isThrowing = true;

        while (userThrow)
        {
            userAccumulativeForce += Time.deltaTime;
            throwCanvas.ShowAmount(userAccumulativeForce);
            yield return new WaitForEndOfFrame();
        }

        // The charge counts up to one second. Holding for 0.4 s adds 0.4 × throwingForce along
        // forward, and holding for 2 s adds the full throwingForce. Update overwrites currentForce
        // every frame, so this push lasts only until the next Update.
        currentForce += transform.forward * throwingForce * Mathf.Clamp(userAccumulativeForce, 0f, 1f);

        if (objectPicked != null)
        {
            // true marks the release as a throw; a drop in Update passes false.
            objectPicked.OnStopGrabbing(true);
            objectPicked = null;
        }

        // isThrowing stays set for one second, during which Update starts no throw, drop, grab or
        // interact request.
        yield return new WaitForSeconds(1.0f);
        isThrowing = false;
        throwCanvas.ShowAmount(0);
        throwingCoroutine = null;
    }

    private void FreeInteractions()
    {
        FreeObjectLooked();
        FreeInteractable();
        crosshair.FadeOutCrosshair();
    }

    private void FreeObjectLooked()
    {
        if (lastObjectLooked != null)
        {
            lastObjectLooked.OnHandExit();
            lastObjectLooked = null;
        }
    }

    private void FreeInteractable()
    {
        if (lastInteractable != null)
        {
            lastInteractable.OnExit();
            lastInteractable = null;
        }
    }

    private bool TryToInteractWithObject(RaycastHit hit) 
    {
        GameObject newInteractable = hit.collider.gameObject;
        InteractableObject interactable = newInteractable.GetComponent<InteractableObject>();
        if (interactable == null || !interactable.interactableReady)
        { 
            // A hit on a child collider resolves to an InteractableObject on a parent.
            interactable = newInteractable.GetComponentInParent<InteractableObject>();
            if(interactable == null || !interactable.interactableReady)
            {
                return false;
            }
        }

        // interactDistance applies only to objects without a Picker; objects with one accept hits
        // up to grabbingDistance. With distances of 3 and 2, a hit at 2.5 is rejected for a plain
        // interactable but accepted for one that also has a Picker.
        if(hit.distance > interactDistance && interactable.GetComponent<Picker>() == null) 
        {
            return false;
        }

        // Moving the aim to another interactable sends OnExit to the previous one before the new
        // one is hovered.
        if (lastInteractable != null && interactable != lastInteractable)
        {
            lastInteractable.OnExit();
        }

        if (lastObjectLooked != null && interactable.gameObject != lastObjectLooked.gameObject)
        {
            FreeObjectLooked();
        }

        OnInteractableHover(interactable);
        return true;
    }

    protected void OnInteractableHover(InteractableObject interactable) 
    {
        // Called on every physics step while the object is aimed at, not only when the aim first
        // reaches it.
        interactable.OnHover();
        lastInteractable = interactable;

        crosshair.FadeInCrosshair();

        // alreadyInteracted then stops Update from raising tryToInteract again until interact is
        // released.
        if (tryToInteract)
        {
            interactable.OnClick();
            alreadyInteracted = true;
        }
    }

    /// <summary>
    /// Tries to grab a new object, returns true if success, and false if not
    /// </summary>
    protected bool TryToGrabObject(GameObject newObjectPicked)
    {
        Picker picker = newObjectPicked.GetComponent<Picker>();

        if (picker == null) {
            // As with interactables, a hit on a child collider resolves to a Picker on a parent.
            picker = newObjectPicked.GetComponentInParent<Picker>();
            if (picker == null) {
                return false;
            }
        }

        // Switching to another picker releases all hover state and fades out the crosshair, which
        // OnPickerHover then fades back in.
        if (lastObjectLooked != null && picker != lastObjectLooked) {
            FreeInteractions();
        }

        if (lastInteractable != null && picker.gameObject != lastInteractable.gameObject)
        {
            FreeInteractable();
        }

        OnPickerHover(picker);
        return true;
    }

    protected void OnPickerHover(Picker picker)
    {
        lastObjectLooked = picker;
        // Like OnHover, OnHandOver is sent on every physics step the picker is aimed at.
        lastObjectLooked.OnHandOver();

        crosshair.FadeInCrosshair();

        // Grabbing needs both a request from Update in this step and grabReady.
        if (tryToGrab && grabReady)
        {
            objectPicked = picker;
            GrabObject(objectPicked);
        }
    }

    /// <summary>
    /// Cancels a throw action
    /// </summary>
    public void CancelThrow()
    {
        if (throwingCoroutine != null)
        {
            StopCoroutine(throwingCoroutine);
            throwingCoroutine = null;
        }
        // Stopping the coroutine skips its own cleanup, so CancelGrab and the canvas reset take
        // its place here.
        StartCoroutine(CancelGrab());
        throwCanvas.ShowAmount(0);
    }

    protected IEnumerator CancelGrab()
    {
        // isHolding is cleared only here, which is reached through OnDropObject or CancelThrow.
        isHolding = false;
        isThrowing = false;
        userThrow = false;

        // Waits for the grab button to be released and then 0.25 s more, so a button that is still
        // held does not grab again at once.
        while (userGrab)
        {
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(0.25f);
        grabReady = true;
    }

    /// <summary>
    /// Returns the look-derived force from the last Update, plus any throw push, for the caller to
    /// apply, and starts the grab reset.
    /// </summary>
    public Vector3 OnDropObject()
    {
        StartCoroutine(CancelGrab());
        return currentForce;
    }

    /// <summary>
    /// Activates the grabbing of a object, it also activates the hand animation
    /// </summary>
    public void GrabObject(Picker picker)
    {
        // A disabled picker leaves isHolding and grabReady unchanged.
        if (!picker.enabled)
        {
            return;
        }

        isHolding = true;
        // grabReady stays false until CancelGrab or ReleaseHands sets it again, so no second
        // object can be grabbed in the meantime.
        grabReady = false;
        picker.OnClickOver();
    }

    public float GetWeightInHands()
    {
        if (objectPicked != null && isHolding)
        {
            // The weight is the held object's Rigidbody mass; it is 0 when nothing is picked or
            // isHolding is false.
            return objectPicked.GetComponent<Rigidbody>().mass;
        }
        return 0;
    }

    public Picker GetObjectInHands()
    {
        return objectPicked;
    }

    public void HoldingNow()
    {
        // Lets other components block new grabs; ReleaseHands allows them again.
        grabReady = false;
    }

    public void ReleaseHands()
    {
        grabReady = true;
    }

    public void CanInteract() 
    {
        interactReady = true;
    }

    public void CantInteract() 
    {
        interactReady = false;
    }

    public void Activate() 
    {
        // Activate and Deactivate switch both Update and FixedUpdate on or off.
        running = true;
    }

    public void Deactivate() 
    {
        running = false;
    }
}
