/*
 * Makes an object pickable. Hovering shows an outline and, after a delay, a localized grab prompt.
 * A grab gives the object to the player or another grabber, and each physics step pulls it toward
 * the player's hand or a given transform by setting its velocity. While it is held, its layers
 * move from grabbing to grabbed, its rotation follows the player's hand, and strong hits or
 * distance can force a drop. Dropping restores normal physics, can throw with force and spin, and
 * fires the drop events.
 */
using CyvoDex.Audio;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization.Settings;

public class Picker : MonoBehaviour
{
    /// <summary>
    /// These names are turned into layer indices once in Awake, so changing them later has no
    /// effect.
    /// </summary>
    public string onGrabbingLayer = "GrabbingObject";
    public string onGrabbedLayer = "GrabbableObject";
    public string onDroppedLayer = "GrabbableObject";

    [SerializeField] private Rigidbody rb;

    [SerializeField] protected AudioSource audioSource;
    protected int onGrabbingLayerInt;
    protected int onGrabbedLayerInt;
    protected int onDroppedLayerInt;

    protected CanvasManager gameCanvas;

    /// <summary>
    /// Only these objects change layer during grab and drop. The root's own layer is set apart from
    /// them: NoPlayerCollision on grab, and Picker half a second after a drop.
    /// </summary>
    public List<GameObject> childrenWithLayer;

    protected AimManager player;
    protected AimManager aimManager;
    public Vector3 grabRotation;
    public Vector3 cartRotation = Vector3.zero;
    public Vector3 drinkPosition;
    public event Action<Picker> onGrabbed;
    public event Action<Picker> onDropped;
    public List<AudioClip> grabClips;
    public ObjectSoundType grabSoundType = ObjectSoundType.Custom;
    public List<AudioClip> throwClips;
    public ObjectSoundType throwSoundType = ObjectSoundType.Custom;
    public List<AudioClip> impactClips;
    public ObjectSoundType impactSoundType = ObjectSoundType.Custom;

    /// <summary>
    /// A held object heavier than 1 is dropped when a hit's force (impulse over step time) exceeds
    /// this; see CalculateCollision.
    /// </summary>
    public float droppingForce = 30;
    public float impactSoundForce = 30;
    public float pickableDistance = 1f;

    public bool isHold = false;
    public bool enableRotation = true;
    public bool looking = false;
    protected bool isMute = false;
    protected bool isSoundPlaying = false;

    protected IEnumerator restoreCoroutine;
    [SerializeField] protected UnityEvent onGrab;
    [SerializeField] protected UnityEvent onDrop;

    protected EPOOutline.Outlinable outline;
    protected IEnumerator showToolTip;
    public float grabbingTime = 0f;
    /// <summary>
    /// Gain on the pull toward the target. It starts from zero after each drop, rises by 50 per
    /// second of physics time and is capped at maxVelocity.
    /// </summary>
    private float grabVelocityDelta = 0f;
    private Transform grabbingTransform;
    private bool isHoldByPlayer = true;
    private Vector3 newDirection;

    PickerStatus pickerStatus;

    public float maxDist = 0.15f;

    /// <summary>
    /// Half of this cap, 45, marks the switch from grabbing to grabbed. With the gain's rise of 50
    /// per second, that takes 0.9 s.
    /// </summary>
    private float maxVelocity = 90f;

    /// <summary>
    /// Whoever grabbed the object; TryToDrop only drops it for this same owner.
    /// </summary>
    private GameObject grabOwner;

    public OutlineColorScriptableObject outlineColors;
    public OutlineColorScriptableObject highlightColors;

    private bool isHighlighted = false;

    protected void Awake()
    {
        gameCanvas = FindObjectOfType<CanvasManager>();
        player = FindObjectOfType<AimManager>();
        aimManager = FindObjectOfType<AimManager>();

        onGrabbingLayerInt = LayerMask.NameToLayer(onGrabbingLayer);
        onGrabbedLayerInt = LayerMask.NameToLayer(onGrabbedLayer);
        onDroppedLayerInt = LayerMask.NameToLayer(onDroppedLayer);
    }

    private void Start()
    {
        rb.useGravity = true;

        CreateOutline();

        // A Custom type with an empty list falls back to Light. Any type other than Custom
        // replaces the list with the AudioManager's clips. Throw and impact sounds below follow
        // the same rule.
        if (grabSoundType == ObjectSoundType.Custom && grabClips.Count == 0)
        {
            grabSoundType = ObjectSoundType.Light;
        }

        if (grabSoundType != ObjectSoundType.Custom)
        {
            grabClips = AudioManager.Instance.GetGrabSounds(grabSoundType);
        }

        if (throwSoundType == ObjectSoundType.Custom && throwClips.Count == 0)
        {
            throwSoundType = ObjectSoundType.Light;
        }

        if (throwSoundType != ObjectSoundType.Custom)
        {
            throwClips = AudioManager.Instance.GetThrowSounds(throwSoundType);
        }

        if (impactSoundType == ObjectSoundType.Custom && impactClips.Count == 0)
        {
            impactSoundType = ObjectSoundType.Light;
        }

        if (impactSoundType != ObjectSoundType.Custom)
        {
            impactClips = AudioManager.Instance.GetImpactSounds(impactSoundType);
        }
    }

    void Update()
    {
        // Counts frame time while held. It is reset on drop and gates forced drops in
        // CalculateCollision until one second has passed.
        if (isHold)
        {
            grabbingTime += Time.deltaTime;
        }
    }


    public void FixedUpdate()
    {
        if (!isHold)
        {
            return;
        }

        if (isHoldByPlayer)
        {
            newDirection = player.handPosition - transform.position;
        }
        else
        {
            newDirection = grabbingTransform.position - transform.position;
        }
            

        // With a 0.02 s step the gain rises by 1 per step, so it reaches the cap of 90 after 1.8
        // s.
        grabVelocityDelta += Time.fixedDeltaTime * 50;
        grabVelocityDelta = Mathf.Clamp(grabVelocityDelta, 0, maxVelocity);

        // On the first held step the gain is 1, below 45, so an IDLE object moves to GRABBING.
        // Only a player-held object moves on to GRABBED when the gain reaches 45; objects held by
        // others stay GRABBING.
        if (pickerStatus == PickerStatus.IDLE && grabVelocityDelta < maxVelocity / 2)
        {
            pickerStatus = PickerStatus.GRABBING;

            ChangeGameObjectsLayers(onGrabbingLayerInt);
        }
        else if (pickerStatus == PickerStatus.GRABBING && isHoldByPlayer)
        {
            if (grabVelocityDelta >= maxVelocity / 2)
            {
                pickerStatus = PickerStatus.GRABBED;

                ChangeGameObjectsLayers(onGrabbedLayerInt);
            }
        }

        // Chooses the acceleration that turns the current velocity into newDirection times the
        // gain in one step. An object 0.5 m away at full gain 90 is driven at 45 m/s, and it slows
        // as the gap closes.
        var velocityChange = (newDirection * grabVelocityDelta - rb.velocity) / Time.fixedDeltaTime;
        rb.AddForce(velocityChange, ForceMode.Acceleration);
    }


    private void LateUpdate()
    {
        if (!isHold || !isHoldByPlayer)
        {
            return;
        }

        if (enableRotation && isHoldByPlayer)
        {
            // A set grabRotation keeps a fixed offset from the hand. Otherwise the hand's rotation
            // is combined with the local rotation stored on the hand's virtual object at grab
            // time.
            if (grabRotation != Vector3.zero)
            {
                rb.MoveRotation(player.hand.transform.rotation * Quaternion.Euler(grabRotation));
            }
            else
            {
                rb.MoveRotation(player.hand.transform.rotation * player.hand.GetVirtualObjectRotation());
            }
        }
    }


    #region Outline

    protected void CreateOutline()
    {
        // The outline is created at runtime and stays off until hover or highlight. The front gets
        // a solid fill, the back an animated dots fill, and all child renderers are covered.
        outline = gameObject.AddComponent<EPOOutline.Outlinable>();

        outline.enabled = false;

        outline.OutlineParameters.Enabled = true;
        outline.RenderStyle = EPOOutline.RenderStyle.FrontBack;

        outline.FrontParameters.FillPass.Shader = Resources.Load<Shader>("Easy performant outline/Shaders/Fills/ColorFill");
        outline.BackParameters.FillPass.Shader = Resources.Load<Shader>("Easy performant outline/Shaders/Fills/Dots");
        outline.BackParameters.FillPass.SetFloat("_PublicHorizontalSpeed", 0.2f);
        outline.BackParameters.FillPass.SetFloat("_PublicVerticalSpeed", 0.2f);
        outline.BackParameters.FillPass.SetFloat("_PublicHorizontalSize", 1.5f);
        outline.BackParameters.FillPass.SetFloat("_PublicVerticalSize", 1.5f);

        SetOutlineColors(outlineColors);

        outline.AddAllChildRenderersToRenderingList(EPOOutline.RenderersAddingMode.All);
    }

    /// <summary>
    /// Normal and highlight colors both come from these same four fields, so only the asset passed
    /// in differs.
    /// </summary>
    protected void SetOutlineColors(OutlineColorScriptableObject colors)
    {
        outline.FrontParameters.Color = colors.pickerFrontHoverOutlineColor;
        outline.BackParameters.Color = colors.pickerBackHoverOutlineColor;

        outline.FrontParameters.FillPass.SetColor("_PublicColor", colors.pickerFrontHoverFillColor);
        outline.BackParameters.FillPass.SetColor("_PublicColor", colors.pickerBackHoverFillColor);
    }

    protected void ChangeGameObjectsLayers(int layer)
    {
        foreach (var child in childrenWithLayer)
        {
            child.layer = layer;
        }
    }

    public void OnClickOver()
    {
        // Clicks are ignored while time scale is zero, and the grab always names the player as
        // owner.
        if (Time.timeScale > 0)
            GrabObject(player.gameObject);
    }

    public void OnHandExit()
    {
        // Acts only after a hover. A pending tooltip is stopped so it cannot appear after the hand
        // leaves.
        if (looking)
        {
            HideOutline();

            looking = false;
            gameCanvas.HideKeepPress();

            if (showToolTip != null)
            {
                StopCoroutine(showToolTip);
                showToolTip = null;
            }
        }
    }

    public void OnHandOver()
    {
        // Hovering does nothing while held. The showToolTip check keeps repeated hover calls from
        // starting the tooltip delay more than once.
        if (!isHold)
        {
            ShowOutline();

            looking = true;

            if (showToolTip == null)
            {
                showToolTip = ShowToolTipCoroutine();
                StartCoroutine(showToolTip);
            }
        }
    }

    protected IEnumerator ShowToolTipCoroutine()
    {
        yield return new WaitForSeconds(GameConstants.timeToShowTooltip);

        var grab = LocalizationSettings.StringDatabase
        .GetLocalizedString("UI", "ui_grab_interactable");

        gameCanvas.ShowKeepPress(grab);
    }

    public void ShowOutline()
    {
        SetOutlineColors(outlineColors);
        outline.enabled = true;
    }

    public void Highlight()
    {
        SetOutlineColors(highlightColors);
        outline.enabled = true;
        isHighlighted = true;
    }

    public void StopHighlight()
    {
        isHighlighted = false;
        SetOutlineColors(outlineColors);
        outline.enabled = false;
    }

    public void HideOutline()
    {
        // When highlighted, hiding reapplies the highlight, so the object stays outlined after
        // hover ends; only StopHighlight turns that outline off.
        if (!isHighlighted)
            outline.enabled = false;
        else
            Highlight();
    }

    #endregion

    public void OnStopGrabbing(bool isThrow)
    {
        // The drop goes ahead only if the player is the owner, using the vector returned by
        // AimManager.OnDropObject as throw velocity.
        TryToDrop(player.gameObject, aimManager.OnDropObject(), isThrow);
    }

    protected void OnCollisionEnter(Collision other)
    {
        CalculateCollision(other);

        // Any new contact cancels a pending rotation restore.
        if (restoreCoroutine != null)
        {
            StopCoroutine(restoreCoroutine);
            restoreCoroutine = null;
        }
    }

    protected void OnCollisionStay(Collision other)
    {
        CalculateCollision(other);
    }

    private void CalculateCollision(Collision other)
    {
        // Turns the impulse into a force: an impulse of 0.6 over a 0.02 s step gives 30, equal to
        // the default thresholds, which must be exceeded.
        float impactForce = other.impulse.magnitude / Time.fixedDeltaTime;
        bool statusMass = rb.mass > 1f;
        bool statusForce = impactForce > droppingForce;
        bool statusTime = grabbingTime > 1f;
        bool statusDist = Vector3.Distance(transform.position, player.hand.transform.position) > 2.5f;

        // Impact sounds play only for objects that are not held, and at most once per 0.25 s
        // through playingImpact.
        if (impactForce > impactSoundForce && !playingImpact && !isHold && impactClips.Count > 0)
        {
            StartCoroutine(ImpactSoundCoroutine());
            if (audioSource.enabled)
                audioSource.PlayOneShot(impactClips[UnityEngine.Random.Range(0, impactClips.Count)]);
        }

        // After one second held, a drop is forced when an object heavier than 1 takes a hit above
        // droppingForce, or when the object is more than 2.5 m from the player's hand.
        if (isHold && statusTime && (statusMass && statusForce || statusDist))
        {
            DropObject(Vector3.zero);
        }
    }

    public void SetMute(bool mute)
    {
        isMute = mute;
    }

    protected IEnumerator SoundCoroutine()
    {
        // Blocks grab and throw sounds for 0.05 s after one plays, so triggers close together do
        // not stack.
        isSoundPlaying = true;
        yield return new WaitForSeconds(0.05f);
        isSoundPlaying = false;
    }

    protected bool playingImpact = false;
    protected IEnumerator ImpactSoundCoroutine()
    {
        playingImpact = true;
        yield return new WaitForSeconds(0.25f);
        playingImpact = false;
    }

    protected void OnCollisionExit(Collision other)
    {
        // Only objects with a set grabRotation restart a restore after leaving contact; a restore
        // that is already pending is replaced.
        if (grabRotation != Vector3.zero)
        {
            if (restoreCoroutine != null)
            {
                StopCoroutine(restoreCoroutine);
            }

            restoreCoroutine = RestoreCoroutine();

            StartCoroutine(restoreCoroutine);
        }
    }

    protected IEnumerator RestoreCoroutine()
    {
        // Waits 0.3 s, then eases toward the hand-relative grab rotation over about 0.25 s, since
        // t rises by 4 per second. The loop ends early if the object is dropped.
        yield return new WaitForSeconds(0.3f);

        var t = 0f;

        var originalRotation = transform.localRotation;

        while (t <= 1f && isHold)
        {
            transform.rotation = Quaternion.Lerp(originalRotation, player.hand.transform.rotation * Quaternion.Euler(grabRotation), t);
            t += Time.deltaTime * 4;

            yield return new WaitForEndOfFrame();
        }

        restoreCoroutine = null;
    }

    public void TryToDrop(GameObject whoIsDropping, Vector3 velocityDrop, bool isThrow = false)
    {
        if (grabOwner == whoIsDropping)
            DropObject(velocityDrop, isThrow);
    }

    public void DropObject(Vector3 velocityDrop, bool isThrow = false)
    {
        // Clearing the hold state first stops FixedUpdate and LateUpdate from pulling or turning
        // the object on later steps.
        isHold = false;
        grabOwner = null;
        pickerStatus = PickerStatus.IDLE;

        if (isHoldByPlayer)
        {
            aimManager.OnDropObject();
        }

        ChangeGameObjectsLayers(onDroppedLayerInt);

        if (restoreCoroutine != null)
        {
            StopCoroutine(restoreCoroutine);
            restoreCoroutine = null;
        }

        // Undoes the held setup from GrabObject: gravity on, rotation free, no interpolation.
        rb.useGravity = true;
        rb.constraints = RigidbodyConstraints.None;
        rb.interpolation = RigidbodyInterpolation.None;
        rb.isKinematic = false;

        if (isThrow)
        {
            // The throw scales velocityDrop by the aim manager's droppingForce, not this object's,
            // and adds spin around the aim's right axis.
            rb.AddForce(velocityDrop * aimManager.droppingForce);

            if (throwClips.Count > 0 && !isSoundPlaying)
            {
                StartCoroutine(SoundCoroutine());
                audioSource.PlayOneShot(throwClips[UnityEngine.Random.Range(0, throwClips.Count)]);
            }

            rb.AddTorque(aimManager.transform.right * 50);
        }
        else if (isHoldByPlayer && velocityDrop == Vector3.zero)
        {
            aimManager.CancelThrow();
        }

        // Restarting the timer means only the latest drop sets the Picker layer, 0.5 s later.
        if (noPlayerCollisionCoroutine != null)
        {
            StopCoroutine(noPlayerCollisionCoroutine);
        }

        noPlayerCollisionCoroutine = NoCollisionCoroutine();

        StartCoroutine(noPlayerCollisionCoroutine);

        // Reset so the next grab ramps its pull from zero and again waits a second before forced
        // drops.
        grabbingTime = 0f;
        grabVelocityDelta = 0f;

        ChangeGameObjectsLayers(onDroppedLayerInt);

        onDrop.Invoke();

        if (onDropped != null)
            onDropped(this);
    }

    public void PlayOneShot(AudioClip audioClip)
    {
        audioSource.PlayOneShot(audioClip);
    }

    IEnumerator noPlayerCollisionCoroutine;

    IEnumerator NoCollisionCoroutine()
    {
        // For half a second after a drop the object keeps its dropped layer, then returns to the
        // "Picker" layer.
        yield return new WaitForSeconds(0.5f);
        gameObject.layer = LayerMask.NameToLayer("Picker");
    }

    public void DisableCollisions()
    {
        foreach (var coll in GetComponentsInChildren<Collider>())
        {
            coll.enabled = false;
        }
    }
    public void EnableCollisions()
    {
        foreach (var coll in GetComponentsInChildren<Collider>())
        {
            coll.enabled = true;
        }
    }

    public void GrabObject(GameObject whoIsGrabbing, Transform newGrabbingTransform = null)
    {
        isHold = true;

        grabOwner = whoIsGrabbing;

        HideOutline();

        grabbingTransform = newGrabbingTransform;

        // Any owner other than the player must pass newGrabbingTransform, because FixedUpdate
        // pulls toward it.
        if (grabOwner == player.gameObject)
        {
            isHoldByPlayer = true;
        }
        else
        {
            isHoldByPlayer = false;
        }

        //NoPlayerCollision
        gameObject.layer = LayerMask.NameToLayer("NoPlayerCollision");

        // Child layers change later in FixedUpdate; here only the root's layer is switched at
        // once.
        if (restoreCoroutine != null)
        {
            StopCoroutine(restoreCoroutine);
            restoreCoroutine = null;
        }

        if (grabClips.Count > 0 && !isSoundPlaying)
        {
            StartCoroutine(SoundCoroutine());
            audioSource.PlayOneShot(grabClips[UnityEngine.Random.Range(0, grabClips.Count)]);
        }

        if (isHoldByPlayer)
        {
            if (grabRotation != Vector3.zero)
            {
                // A set offset is applied at once. Otherwise the current rotation is stored on the
                // hand's virtual object for LateUpdate to follow.
                transform.localRotation = player.hand.transform.rotation * Quaternion.Euler(grabRotation);
                rb.constraints = RigidbodyConstraints.FreezeRotation;
            }
            else
            {
                player.hand.ApplyVirtualObjectRotation(transform.rotation);
            }
        }

        // Held physics: no gravity, rotation frozen so contacts do not spin it, and both
        // velocities cleared so the pull starts from rest.
        rb.detectCollisions = true;
        rb.interpolation = RigidbodyInterpolation.Interpolate;
        rb.useGravity = false;
        rb.constraints = RigidbodyConstraints.FreezeRotation;
        rb.angularVelocity = Vector3.zero;
        rb.velocity = Vector3.zero;

        if (isHoldByPlayer)
        {
            gameCanvas.HideKeepPress();

            if (showToolTip != null)
            {
                StopCoroutine(showToolTip);
                showToolTip = null;
            }
        }

        // Both events fire after the hold state is fully set up, so listeners see the object as
        // held.
        onGrab.Invoke();

        if (onGrabbed != null)
            onGrabbed(this);
    }
}
