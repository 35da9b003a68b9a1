/*
 * Persistent loading screen shared across scenes through the static Instance: the first copy
 * survives scene loads and later copies destroy themselves. A scene loader calls OnSceneLoading,
 * OnSceneLoaded and HideLoading in turn to show the spinner and tips, swap the spinner for start
 * controls, then hide everything after a delay. Tips load from localization once it has
 * initialized, and the player can cycle them, or skip once the scene is ready, which hands control
 * back to SceneLoader. ShowSkip and HideSkip tint the hold-to-skip prompt.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class LoadingUI : MonoBehaviour
{
    [SerializeField]
    protected Image background;
    public Animator spinnerAnimator;
    public Animator textAnimator;
    public TextMeshProUGUI tipsText;

    [SerializeField]
    private GameObject nextTipGO;
    [SerializeField]
    private GameObject startGO;
    [SerializeField]
    private GameObject skipGO;

    [SerializeField]
    protected GameObject[] images;

    [SerializeField]
    private List<Image> keepPressImages;
    /// <summary>
    /// Read from the first keep-press image in Awake, so the list needs at least one entry;
    /// HideSkip restores it.
    /// </summary>
    private Color originalKeepPressColor;
    [SerializeField]
    private Color finalKeepPressColor;

    [SerializeField]
    private TextMeshProUGUI keepPressText;

    protected PlayerControls playerControls;
    protected bool userSkip;
    protected bool userNextTip;

    protected bool sceneLoaded;

    protected int amountOfTips;
    /// <summary>
    /// Starts at -1, which no index matches, so the first tip pick is never rerolled.
    /// </summary>
    protected int currentTip = -1;
    protected List<string> translatedKeys = new List<string>();
    public static LoadingUI Instance;
    protected bool inLoadingScene;

    [SerializeField]
    protected TableReference tableReference;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        } 
        else if (Instance != this)
        {
            Destroy(gameObject);
        }

        playerControls = new PlayerControls();
        // Input callbacks only set flags; Update acts on them and clears them at the end of each
        // frame, so each press acts in a single frame.
        playerControls.UI.Skip.performed += ctx => userSkip = ctx.ReadValueAsButton();
        playerControls.UI.Skip.canceled += ctx => userSkip = false;

        playerControls.UI.Next.performed += ctx => userNextTip = ctx.ReadValueAsButton();
        playerControls.UI.Next.canceled += ctx => userNextTip = false;

        originalKeepPressColor = keepPressImages[0].color;
    }

    private IEnumerator Start()
    {
        // Waits for localization to initialize before reading the tips table.
        yield return LocalizationSettings.InitializationOperation;
        GetKeysTranslated();
    }

    private void OnEnable()
    {
        playerControls.Enable();
    }

    private void OnDisable()
    {
        if (playerControls != null)
        {
            playerControls.Disable();
        }
    }

    private void Update()
    {
        // Skip is honored only after OnSceneLoaded has set sceneLoaded, and UserTriggerSceneChange
        // clears it again so a second press does nothing.
        if (userSkip && sceneLoaded)
        {
            UserTriggerSceneChange();
        }

        if (userNextTip && inLoadingScene)
            GetTipsEntry();

        userSkip = false;
        userNextTip = false;
    }

    private void UserTriggerSceneChange()
    {
        sceneLoaded = false;
        textAnimator.SetTrigger("Hide");
        HideControls();
        // Turns off the current main camera and the canvas tagged MainCanvas before SceneLoader
        // switches scenes.
        Camera.main.enabled = false;
        GameObject mainCanvasObject = GameObject.FindGameObjectWithTag("MainCanvas");
        if (mainCanvasObject != null && mainCanvasObject.GetComponent<Canvas>() != null)
        {
            mainCanvasObject.GetComponent<Canvas>().enabled = false;
        }
        SceneLoader.Instance.TriggerSceneChange();
    }

    public void GetKeys()
    {
        GetKeysTranslated();
    }

    protected void GetKeysTranslated()
    {
        translatedKeys = new List<string>();
        // The tip count is the number of entries in the referenced table, while the texts are
        // looked up as tip_1 to tip_N in the Tips table, so the two must hold matching keys.
        amountOfTips = LocalizationSettings.StringDatabase.GetTable(tableReference).Values.Count;
        for (var i=1;i<amountOfTips+1;i++) {
            string text = LocalizationSettings.StringDatabase.GetLocalizedString("Tips", "tip_"+i);
            translatedKeys.Add(text);
        }

        GetTipsEntry();
    }

    private void GetTipsEntry()
    {
        // Retries stop after 100 tries, so a repeat tip is possible when there is only one tip.
        int rndIndex = Random.Range(0, amountOfTips);
        // With three tips and currentTip 1, the loop rerolls until it gets 0 or 2, so with more
        // than one tip the same tip does not show twice in a row.
        for (int i = 0; rndIndex == currentTip && i < 100; i++)
        {
            rndIndex = Random.Range(0, amountOfTips);
        }
        currentTip = rndIndex;
        tipsText.text = translatedKeys[rndIndex];
    }

    public void ShowLoadingScene()
    {
        ShowSpinnerImages();
        background.enabled = true;
        spinnerAnimator.enabled = true;
        textAnimator.SetBool("Show", true);
        inLoadingScene = true;
    }

    public void OnSceneLoading()
    {
        ShowLoadingScene();
    }

    public void OnSceneLoaded()
    {
        sceneLoaded = true;
        spinnerAnimator.enabled = false;
        HideSpinnerImages();
        ShowControls();
    }

    public void ShowLoading()
    {
        spinnerAnimator.enabled = true;
        ShowSpinnerImages();
    }

    public void HideLoading()
    {
        Debug.Log("Hide loading screen");
        StartCoroutine(HideLoadingCoroutine());
    }

    private IEnumerator HideLoadingCoroutine()
    {
        // Realtime wait, so the delay runs even when the game's time scale is zero.
        yield return new WaitForSecondsRealtime(1.5f);
        spinnerAnimator.enabled = false;
        HideSpinnerImages();
        textAnimator.SetBool("Show", false);
        inLoadingScene = false;
    }

    protected void ShowSpinnerImages()
    {
        foreach (GameObject imageObj in images)
        {
            imageObj.SetActive(true);
        }
    }

    protected void HideSpinnerImages()
    {
        foreach (GameObject imageObj in images)
        {
            imageObj.SetActive(false);
        }
    }

    public void ShowSkip(float value)
    {
        skipGO.SetActive(true);
        // value is the lerp factor: 0 gives the original color, 1 the final one, 0.5 halfway
        // between.
        SetKeepPressImagesColor(Color.Lerp(originalKeepPressColor, finalKeepPressColor, value));
    }

    public void HideSkip()
    {
        skipGO.SetActive(false);
        SetKeepPressImagesColor(originalKeepPressColor);
    }

    private void SetKeepPressImagesColor(Color newColor)
    {
        foreach (Image image in keepPressImages)
        {
            image.color = newColor;
        }
        keepPressText.color = newColor;
    }

    /// <summary>
    /// showTips false leaves the next-tip prompt as it was while still showing the start prompt.
    /// </summary>
    public void ShowControls(bool showTips=true)
    {
        if (showTips)
        {
            nextTipGO.SetActive(true);
        }
        startGO.SetActive(true);
    }

    public void HideControls()
    {
        nextTipGO.SetActive(false);
        startGO.SetActive(false);
    }
}
