/*
 * Runs the gameplay options panel. It waits for localization to finish starting, then fills the
 * sliders and the enable/disable label pairs from SettingsManager.Instance.gameSettings and
 * temporalConfigSettings. Each toggle flips one shared flag, pushes it to the scene object it
 * affects, and refreshes its label pair. The language arrows cycle an index over the available
 * locales and select that locale right away. SaveSettings copies the locale code and the mouse
 * sensitivity into gameSettings and then writes the file. InitSettings needs the PauseMenu found
 * in Awake, because it rewires that menu's save button navigation.
 */
using System.Collections;
using System.Collections.Generic;
using EPOOutline;
using CyvoDex.Systems;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;
public class GameSettings : MonoBehaviour
{
    /// <summary>
    /// Slider values are cast to int when stored, so a position of 3.7 is saved as 3.
    /// </summary>
    public Slider mouseSlider;
    public Slider gamePadSlider;

    public TextMeshProUGUI currentLanguage;
    public Button nextLang;
    public Button prevLang;

    /// <summary>
    /// Index into LocalizationSettings.AvailableLocales.Locales. It is -1 when the selected locale
    /// is not in that list.
    /// </summary>
    int currentLangIndex;

    /// <summary>
    /// Mirrors the last ShowPanel argument.
    /// </summary>
    public bool isShown;

    protected PauseMenu pauseMenu;

    /// <summary>
    /// Each enable/disable pair is kept so that exactly one of the two is active, by the Refresh
    /// methods below.
    /// </summary>
    [SerializeField]
    protected GameObject vibrationEnableLabel;
    [SerializeField]
    protected GameObject vibrationDisableLabel;
    [SerializeField]
    protected GameObject subtitleEnableLabel;
    [SerializeField]
    protected GameObject subtitleDisableLabel;
    [SerializeField]
    protected GameObject invertControlsEnableLabel;
    [SerializeField]
    protected GameObject invertControlsDisableLabel;

    [SerializeField]
    protected GameObject outlineEnableLabel;
    [SerializeField]
    protected GameObject outlineDisableLabel;
    /// <summary>
    /// Raised on every NotifyLanguageChange, including the one made during InitSettings.
    /// </summary>
    public GameEvent onLanguageChanged;

    /// <summary>
    /// Awake runs before Start, so pauseMenu is set before InitSettings reads its buttons. The
    /// scene must contain a PauseMenu.
    /// </summary>
    void Awake()
    {
        pauseMenu = FindObjectOfType<PauseMenu>();
    }
    /// <summary>
    /// Start is a coroutine so that SelectedLocale and AvailableLocales are filled in before
    /// InitSettings reads them.
    /// </summary>
    IEnumerator Start()
    {
        yield return LocalizationSettings.InitializationOperation;
        InitSettings();
    }

    public void InitSettings()
    {

        RefreshVibration();
        RefreshSubtitles();
        RefreshInvert();
        RefreshOutline();

        // The initial values are assigned before any listener is added, so loading them does not
        // call the change handlers and write them back.
        mouseSlider.value = SettingsManager.Instance.gameSettings.mouseSensitivity;
        gamePadSlider.value = SettingsManager.Instance.gameSettings.gamePadSensitivity;

        // The lambda ignores the slider's argument, because the handler reads mouseSlider.value
        // itself.
        mouseSlider.onValueChanged.AddListener(a => MouseSensivityChange());

        gamePadSlider.onValueChanged.AddListener(a => GamePadSpeedChange());

        // IndexOf returns -1 for a null or unlisted locale.
        currentLangIndex = LocalizationSettings.AvailableLocales.Locales.IndexOf(LocalizationSettings.SelectedLocale);
        if (LocalizationSettings.SelectedLocale != null)
        {
            // This re-assigns the locale that is already selected, at the index just found.
            UpdateLangArrows();
        }

        NotifyLanguageChange();

        // Save button: up goes to the gamepad slider, down goes to the previous-language button,
        // and left goes to the back button.
        Navigation navigation = new Navigation
        {
            mode = Navigation.Mode.Explicit,
            selectOnUp = gamePadSlider,
            selectOnDown = prevLang,
            selectOnLeft = pauseMenu.backButton,
        };
        pauseMenu.saveButton.navigation = navigation;
    }

    /// <summary>
    /// Passes the selected locale's code to a LanguageChangeDetector if the scene has one. The
    /// event is raised either way.
    /// </summary>
    private void NotifyLanguageChange()
    {
        LanguageChangeDetector languageChangeDetector = FindObjectOfType<LanguageChangeDetector>();
        if (languageChangeDetector != null)
        {
            languageChangeDetector.ChangeLanguage(LocalizationSettings.SelectedLocale.Identifier.Code);
        }
        onLanguageChanged.Raise();
    }

    /// <summary>
    /// Only the first child is toggled, so this root object stays active.
    /// </summary>
    public void ShowPanel(bool show)
    {
        transform.GetChild(0).gameObject.SetActive(show);
        isShown = show;
    }

    /// <summary>
    /// The index wraps around: with 3 locales, index 2 moves to 0. The new locale is applied and
    /// announced only when a locale is currently selected.
    /// </summary>
    public void NextLang()
    {
        if (currentLangIndex < LocalizationSettings.AvailableLocales.Locales.Count - 1)
        {
            currentLangIndex++;
        }
        else
        {
            currentLangIndex = 0;
        }
        if (LocalizationSettings.SelectedLocale != null)
        {
            UpdateLangArrows();
            NotifyLanguageChange();
        }
    }
    /// <summary>
    /// The index wraps around: with 3 locales, index 0 (or -1) moves to 2.
    /// </summary>
    public void PrevLang()
    {
        if (currentLangIndex > 0)
        {
            currentLangIndex--;
        }
        else
        {
            currentLangIndex = LocalizationSettings.AvailableLocales.Locales.Count - 1;
        }
        if (LocalizationSettings.SelectedLocale != null)
        {
            UpdateLangArrows();
            NotifyLanguageChange();
        }

    }

    /// <summary>
    /// Toggles the large subtitle flag and applies the new size to a SubtitlesManager if one
    /// exists.
    /// </summary>
    public void ChangeSubtitles()
    {
        SettingsManager.Instance.temporalConfigSettings.bigSubtitles = !SettingsManager.Instance.temporalConfigSettings.bigSubtitles;
        SubtitlesManager subtitlesManager = UnityEngine.Object.FindObjectOfType<SubtitlesManager>();
        if (subtitlesManager != null)
        {
            subtitlesManager.SetSubtitlesSize(SettingsManager.Instance.temporalConfigSettings.bigSubtitles);
        }
        RefreshSubtitles();
    }

    public void ChangeVibration()

    {
        SettingsManager.Instance.temporalConfigSettings.vibration = !SettingsManager.Instance.temporalConfigSettings.vibration;

        // A short vibration is played only when vibration has just been turned on.
        if (SettingsManager.Instance.temporalConfigSettings.vibration)
        {
            GamepadManager.Instance.ShortVibration();
        }

        RefreshVibration();
    }

    public void ChangeInvertControls()
    {
        SettingsManager.Instance.gameSettings.invertedControls = !SettingsManager.Instance.gameSettings.invertedControls;

        // AimManager.RefreshListeners is called so that the new inverted flag takes effect on
        // aiming.
        AimManager aimManager = Object.FindObjectOfType<AimManager>();
        if (aimManager != null)
        {
            aimManager.RefreshListeners();
        }
        RefreshInvert();
    }
    public void ChangeOutline()

    {
        SettingsManager.Instance.gameSettings.outline = !SettingsManager.Instance.gameSettings.outline;
        // Enables the Outliner on the main camera directly, which needs Camera.main to carry an
        // Outliner component.
        Camera.main.GetComponent<Outliner>().enabled = SettingsManager.Instance.gameSettings.outline;

        RefreshOutline();
    }


    protected void RefreshSubtitles()
    {
        if (SettingsManager.Instance.temporalConfigSettings.bigSubtitles)
        {
            subtitleEnableLabel.SetActive(true);
            subtitleDisableLabel.SetActive(false);
        }
        else
        {
            subtitleEnableLabel.SetActive(false);
            subtitleDisableLabel.SetActive(true);
        }
    }

    protected void RefreshVibration()
    {
        if (SettingsManager.Instance.temporalConfigSettings.vibration)
        {
            vibrationEnableLabel.SetActive(true);
            vibrationDisableLabel.SetActive(false);
        }
        else
        {
            vibrationEnableLabel.SetActive(false);
            vibrationDisableLabel.SetActive(true);
        }
    }

    protected void RefreshInvert()

    {
        if (SettingsManager.Instance.gameSettings.invertedControls)
        {
            invertControlsEnableLabel.SetActive(true);
            invertControlsDisableLabel.SetActive(false);
        }
        else
        {
            invertControlsEnableLabel.SetActive(false);
            invertControlsDisableLabel.SetActive(true);
        }
    }

    protected void RefreshOutline()

    {
        if (SettingsManager.Instance.gameSettings.outline)
        {
            outlineEnableLabel.SetActive(true);
            outlineDisableLabel.SetActive(false);
        }
        else
        {
            outlineEnableLabel.SetActive(false);
            outlineDisableLabel.SetActive(true);
        }
    }

    /// <summary>
    /// Only the upper bound is checked. The locale switches as soon as an arrow is pressed, not
    /// only on save.
    /// </summary>
    private void UpdateLangArrows()
    {
        if (LocalizationSettings.AvailableLocales.Locales.Count > currentLangIndex)
        {
            LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.Locales[currentLangIndex];
        }

    }

    public void MouseSensivityChange()
    {
        SettingsManager.Instance.gameSettings.mouseSensitivity = (int)mouseSlider.value;
    }

    public void GamePadSpeedChange()
    {
        SettingsManager.Instance.gameSettings.gamePadSensitivity = (int)gamePadSlider.value;
    }

    /// <summary>
    /// Re-selects the locale at currentLangIndex, stores its code and the mouse sensitivity, then
    /// writes the game settings file. The gamepad sensitivity reaches gameSettings only through its
    /// slider listener.
    /// </summary>
    public void SaveSettings()
    {
        LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.Locales[currentLangIndex];
        SettingsManager.Instance.gameSettings.language = LocalizationSettings.SelectedLocale.Identifier.Code;
        SettingsManager.Instance.gameSettings.mouseSensitivity = (int)mouseSlider.value;
        SettingsManager.Instance.SaveGameSettingsFile();
    }
}
