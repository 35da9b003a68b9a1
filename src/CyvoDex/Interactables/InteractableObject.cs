/*
 * Supplies the behaviour shared by the interactables derived from it. Hover, exit and click entry
 * points fire inspector events, show a delayed tooltip through a canvas manager, and drive an
 * outline component. Awake resolves the outline: the assigned one, one found in children, or a
 * newly created one. Start then decides whether it begins visible. A click is accepted when no
 * repeat time is set or the cooldown has ended. A repeatable click starts a coroutine that clears
 * the cooldown after timeToRepeat seconds.
 */
using System.Collections;
using EPOOutline;
using CyvoDex.Audio;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

namespace CyvoDex.Interactables
{
    public class InteractableObject : MonoBehaviour
    {
        [Tooltip("If not ready this interactable will not show the outline coroutine")]
        public bool interactableReady = true;
        [Tooltip("If this option is deactivated, all the outline functionality will be ignored")]
        public bool useOutline = true;
        public bool disableOutlineOnClick = true;
        public LocalizedString onHoverText;
        public UnityEvent onHover;
        public UnityEvent onClick;
        public UnityEvent onExit;
        public Outlinable outline;

        protected Color startOutlineColor = Color.black;
        protected IEnumerator showToolTip;
        /// <summary>
        /// Static, so all interactables share one canvas manager; each Awake overwrites it with
        /// whatever FindObjectOfType returns.
        /// </summary>
        protected static CanvasManager canvasManager;
        /// <summary>
        /// True while a repeatable interactable waits out timeToRepeat; OnHover and OnClick ignore
        /// input while it is set.
        /// </summary>
        protected bool cooldown;
        public bool outlineOnStart = false;
        public bool keepOutlineOnExit = false;
        public bool changeColorOnHover;
        protected InteractableStatus status;
        public OutlineColorScriptableObject outlineColors;

        [SerializeField]
        protected float timeToRepeat;
        [SerializeField]
        protected bool onInteractPlayAudio;
        [SerializeField]
        protected SoundEvent onInteract;

        protected virtual void Awake()
        {
            canvasManager = FindObjectOfType<CanvasManager>();
            if (outline == null)
            {
                outline = GetComponentInChildren<Outlinable>();

                if (outline == null && useOutline)
                {
                    CreateOutline();
                }
            }

            // OnExit resets the outline to this colour, the hover colour, whatever colour was set
            // in between.
            if (outline != null)
            {
                startOutlineColor = outlineColors.interactableHoverColor;
            }
        }

        /// <summary>
        /// Unity stops a component's coroutines when its object is disabled, so a pending
        /// RepeatCoroutine may never clear the flag; resetting it here makes a re-enabled
        /// interactable usable at once.
        /// </summary>
        private void OnEnable()
        {
            cooldown = false;
        }

        protected virtual void Start()
        {
            if (!outlineOnStart)
            {
                DeactivateOutlines();
            } else
            {
                outline.OutlineParameters.Color = outlineColors.interactableHoverColor;
            }
        }

        public void MakeItReadyWithoutOutlines()
        {
            interactableReady = true;
        }

        public void MakeItReady()
        {
            interactableReady = true;
            ActivateOutlines();
        }

        public void MakeItNotReady()
        {
            interactableReady = false;
            DeactivateOutlines();
        }

        public virtual void CreateOutline()
        {
            outline = gameObject.AddComponent<Outlinable>();
            outline.RenderStyle = RenderStyle.Single;
            outline.OutlineParameters.Color = outlineColors.interactableHoverColor;
            // The fill colour is written to the shader property _PublicColor, the same property
            // ChangeFillColor and the guided colour helpers set.
            outline.OutlineParameters.FillPass.Shader = Resources.Load<Shader>("Easy performant outline/Shaders/Fills/ColorFill");
            outline.OutlineParameters.FillPass.SetColor("_PublicColor", outlineColors.interactableHoverFillColor);
            outline.AddAllChildRenderersToRenderingList();
        }

        public virtual void OnExit()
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
                if (!keepOutlineOnExit)
                {
                    DeactivateOutlines();
                }

                // Runs even when keepOutlineOnExit keeps the outline visible, so the colour is
                // reset either way.
                ChangeOutlineColor(startOutlineColor);
            }
        }

        public virtual void OnHover()
        {
            // Hover is ignored during a cooldown, so the tooltip and outline stay hidden until
            // RepeatCoroutine clears the flag.
            if (timeToRepeat == 0 || cooldown == false)
            {
                onHover.Invoke();

                status = InteractableStatus.HOVER;
                // The tooltip coroutine starts at most once per hover; OnExit stops it and clears
                // the field, so the next hover can start a new one.
                if (showToolTip == null)
                {
                    showToolTip = ShowToolTipCoroutine();
                    StartCoroutine(showToolTip);
                }

                if (useOutline)
                {

                    if (changeColorOnHover)
                    {
                        ChangeOutlineColor(outlineColors.interactableHoverColor);
                        ChangeFillColor(outlineColors.interactableHoverFillColor);
                    }

                    ActivateOutlines();
                }
            }
        }

        public virtual void ActivateOutlines()
        {
            if (outline != null)
            {
                outline.enabled = true;
            }
        }

        /// <summary>
        /// Both outline switches check for null, which also covers an outline removed by
        /// DestroyOutlines, because Unity compares destroyed objects equal to null.
        /// </summary>
        public void DeactivateOutlines()
        {
            if (outline != null)
            {
                outline.enabled = false;
            }
        }


        public void ChangeOutlineColor(Color color)
        {
            outline.OutlineParameters.Color = color;
        }

        public void ChangeFillColor(Color color)
        {
            outline.OutlineParameters.Enabled = true;
            outline.OutlineParameters.FillPass.SetColor("_PublicColor", color);
        }

        protected void DestroyOutlines()
        {
            Destroy(outline);
        }

        [ContextMenu("OnClick")]
        public virtual void OnClick()
        {
            if (timeToRepeat == 0 || cooldown == false)
            {
                if (onInteractPlayAudio)
                {
                    AudioManager.Instance.UpdateSound(onInteract);
                }

                onClick.Invoke();

                canvasManager.HideInteract();

                // A repeatable interactable only hides its outline, so hovering shows it again
                // once the cooldown is over.
                if (disableOutlineOnClick)
                {
                    if (timeToRepeat != 0) DeactivateOutlines(); else DestroyOutlines();
                }

                if (timeToRepeat != 0)
                {
                    cooldown = true;
                    StartCoroutine(RepeatCoroutine());
                }
            }
        }

        /// <summary>
        /// Started once per accepted repeatable click; later clicks fail the gate during the wait,
        /// so only one cooldown runs at a time.
        /// </summary>
        protected IEnumerator RepeatCoroutine()
        {
            yield return new WaitForSeconds(timeToRepeat);
            cooldown = false;
        }

        /// <summary>
        /// After GameConstants.timeToShowTooltip seconds of hover, shows the localized hover text,
        /// or the ui_press entry of the UI table when no hover text is set; OnExit cancels it if
        /// the pointer leaves first.
        /// </summary>
        protected IEnumerator ShowToolTipCoroutine()
        {
            yield return new WaitForSeconds(GameConstants.timeToShowTooltip);
            string text;

            if (!onHoverText.IsEmpty)
            {
                text = onHoverText.GetLocalizedString();
            }
            else
            {
                text = LocalizationSettings.StringDatabase.GetLocalizedString("UI", "ui_press");
            }

            canvasManager.ShowInteract(text);
        }
    }
}
