/*
 * Shows a note's localized hover text as a definition through SubtitlesManager when it is hovered
 * within 5 units of the player, and hides it when the player moves away or exits. Hovers are
 * ignored while a dialogue conversation runs, which is tracked through the controller's start and
 * end events. The text is read again once localization initializes and on each locale change, and
 * it is redisplayed if it was being read.
 */
using System.Collections;
using System.Collections.Generic;
using CyvoDex.Interactables;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

public class InformationNote : InteractableObject
{
    private bool isReading;
    private Transform player;
    private SubtitlesManager subtitlesManager;
    private string definition;
    private DialogueSystemController controller;
    private bool conversationInCourse;
    
    protected override void Awake()
    {
        base.Awake();

        controller = FindObjectOfType<DialogueSystemController>();
        
        subtitlesManager = FindObjectOfType<SubtitlesManager>();
        // Needs an object tagged Player in the scene at Awake, otherwise accessing transform
        // throws.
        player = GameObject.FindGameObjectWithTag("Player").transform;

    }

    /// <summary>
    /// Subscribed while enabled and removed in OnDisable. It hides the base OnEnable, so it clears
    /// the cooldown as that one does.
    /// </summary>
    private void OnEnable()
    {
        cooldown = false;

        if (controller != null)
        {
            controller.conversationEnded += OnConversationEnd;
            controller.conversationStarted += OnConversationStart;
        }
    }

    private void OnDisable()
    {
        if (controller != null)
        {
            controller.conversationEnded -= OnConversationEnd;
            controller.conversationStarted -= OnConversationStart;
        }
    }

    void OnConversationEnd(Transform actor)
    {
        conversationInCourse = false;
    }

    void OnConversationStart(Transform actor)
    {
        conversationInCourse = true;
    }

    protected new IEnumerator Start()
    {
        base.Start();

        // Waits until localization is ready before reading onHoverText, then waits one more frame
        // before the first Translate.
        yield return LocalizationSettings.InitializationOperation;

        LocalizationSettings.SelectedLocaleChanged += ChangedLocale;

        yield return new WaitForEndOfFrame();

        Translate(false);
    }

    private void OnDestroy()
    {
        LocalizationSettings.SelectedLocaleChanged -= ChangedLocale;
    }
    
    private void ChangedLocale(Locale obj)
    {
        // Passes isReading so that a definition already on screen is replaced at once with the new
        // language.
        Translate(isReading);
    }

    public override void OnHover()
    {
        if (conversationInCourse)
            return;

        // The test is inclusive, so at exactly 5 units away the note still shows.
        if (Vector3.Distance(transform.position,player.position)<= 5)
        {
            isReading = true;
            subtitlesManager.ShowDefinition(definition);
        }
        else if (isReading)
        {
            subtitlesManager.HideDefinition();
            isReading = false;
        }
    }

    public override void OnExit()
    {
        base.OnExit();
        isReading = false;
        subtitlesManager.HideDefinition();
    }

    protected void Translate(bool show = false)
    {
        definition = onHoverText.GetLocalizedString();
        
        if(show)
            subtitlesManager.ShowDefinition(definition);
        
    }
    
}
