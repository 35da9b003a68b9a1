/*
 * Runs the display options panel. At Start it builds its choices: the distinct resolutions from
 * Screen.resolutions, a sorted list of frame rates that joins fixed values with the display's own,
 * and vsync modes 0, 1 and 2. Each choice's index is matched against
 * SettingsManager.Instance.temporalConfigSettings. Every change writes back to those settings and
 * reaches Screen.SetResolution through RefreshRateValueChangeCheck, the one path shared by
 * resolution, rate, fullscreen and vsync changes. A rate of 1000 swaps the numeric text for the
 * unlimited label. When vsync is on, the frame-rate row is hidden and gamepad navigation skips it.
 */
using System.Collections.Generic;
using CyvoDex.Systems;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class ScreenSettings : MonoBehaviour
{
    public TextMeshProUGUI fullScreenText;
    public TextMeshProUGUI currentResolutionText;
    public TextMeshProUGUI currentRefreshRateText;

    [SerializeField]
    protected GameObject unlimitedRefreshRate;

    public Button incrResolutionButton;
    public Button decResolutionButton;

    public Button incrRefresh;
    public Button decRefresh;


    public Button incFullScreen;
    public Button decFullScreen;

    public Button incVsyncScreen;
    public Button decVsyncScreen;


    /// <summary>
    /// Index into resolutions. It stays 0 when the stored width and height match no entry.
    /// </summary>
    int currentResolution;
    /// <summary>
    /// Index into refreshRates, chosen by matching the stored refresh value.
    /// </summary>
    int currentRefresh;

    List<Resolution> resolutions;
    List<int> refreshRates;

    /// <summary>
    /// Holds the values written to QualitySettings.vSyncCount. currentVsync indexes this list.
    /// </summary>
    protected List<int> vsyncAvailables;
    protected int currentVsync;

    [SerializeField]
    protected GameObject vsyncEnableLabel;
    [SerializeField]
    protected GameObject vsyncDisableLabel;
    [SerializeField]
    protected GameObject vsyncEachTwoLabel;

    [SerializeField]
    protected GameObject fullscreenEnableLabel;
    [SerializeField]
    protected GameObject fullscreenDisableLabel;

    /// <summary>
    /// Shown only while vsync is 0.
    /// </summary>
    [SerializeField]
    protected GameObject framerateParent;

    // Variable para guardar estado temporal
    private bool fullscreen;

    public bool isShown;

    protected PauseMenu pauseMenu;

    void Awake()
    {
        pauseMenu = FindObjectOfType<PauseMenu>();
    }
    void Start()
    {
        InitSettings();
    }
    /// <summary>
    /// InitResolutions must run first, because it builds refreshRates, which
    /// RefreshRateValueChangeCheck indexes.
    /// </summary>
    public void InitSettings()
    {
        InitResolutions();
        InitVsync();
        RefreshRateValueChangeCheck();
        UpdateFullScreenArrows();
    }

    private void InitVsync()
    {
        vsyncAvailables = new List<int>();
        vsyncAvailables.Add(0);
        vsyncAvailables.Add(1);
        vsyncAvailables.Add(2);
        // A stored value outside 0 to 2 gives -1. The next arrow press then moves the index to 0
        // (increase) or 2 (decrease).
        currentVsync = vsyncAvailables.IndexOf(SettingsManager.Instance.temporalConfigSettings.vsync);

        VsyncValueChangeCheck();
    }
    private void InitResolutions()
    {
        resolutions = new List<Resolution>();

        // The empty starting Resolution compares unequal to any real size, so the first entry is
        // always kept.
        Resolution lastResolution = new Resolution();
        // Only consecutive duplicates are removed. For 1280x720@60, 1280x720@144, 1920x1080@60,
        // the first and third are kept, and the kept entry's refresh rate stands for that size.
        foreach (var resolution in Screen.resolutions)
        {
            if (lastResolution.height != resolution.height || lastResolution.width != resolution.width)
            {
                lastResolution = resolution;
                resolutions.Add(resolution);
            }
        }
        refreshRates = new List<int>();
        refreshRates.Add(30);
        refreshRates.Add(60);
        refreshRates.Add(72);
        refreshRates.Add(120);
        refreshRates.Add(144);
        refreshRates.Add(1000);

        for (int i = 0; i < resolutions.Count; i++)
        {
            // Rates the display reports are added once each. A 75 Hz rate, for example, ends up
            // between 72 and 120 after sorting.
            if (!refreshRates.Contains(resolutions[i].refreshRate))
            {
                refreshRates.Add(resolutions[i].refreshRate);
            }
            
            // When the stored size matches no entry, the resolution text keeps whatever it already
            // showed.
            if (resolutions[i].width.Equals(SettingsManager.Instance.temporalConfigSettings.resW))
            {
                if (resolutions[i].height.Equals(SettingsManager.Instance.temporalConfigSettings.resH))
                {
                    currentResolution = i;
                    currentResolutionText.text = resolutions[i].width.ToString() + "x" + resolutions[i].height.ToString();
                }
            }
        }
        // Sorted after the display's own rates are added, so they fall in place before 1000.
        refreshRates.Sort();

        // Read before the refresh rate is applied, since applying it sets the resolution with
        // this flag.
        fullscreen = SettingsManager.Instance.temporalConfigSettings.fullscreen;

        // If a rate appears more than once, the last match wins.
        for (int i = 0; i < refreshRates.Count; i++)
        {
            if (SettingsManager.Instance.temporalConfigSettings.refresh == refreshRates[i])
            {
                currentRefresh = i;
            }
        }
        // When the stored rate is missing, index 0 (30) stays selected and is shown.
        ApplyRefresh();

        FullScreenValueChangeCheck();

    }



    /// <summary>
    /// Copies the chosen size into the settings, then re-applies the screen mode and rate through
    /// RefreshRateValueChangeCheck.
    /// </summary>
    public void ResolutionValueChangeCheck()
    {

        SettingsManager.Instance.temporalConfigSettings.resH = resolutions[currentResolution].height;
        SettingsManager.Instance.temporalConfigSettings.resW = resolutions[currentResolution].width;
        RefreshRateValueChangeCheck();
    }

    /// <summary>
    /// With vsync 0, the rate is passed to SetResolution and also becomes
    /// Application.targetFrameRate, including 1000. With vsync on, the rate is left out and
    /// targetFrameRate is not touched here. The chosen rate is stored either way.
    /// </summary>
    public void RefreshRateValueChangeCheck()
    {
        if (refreshRates[currentRefresh] == 1000)
        {
            unlimitedRefreshRate.SetActive(true);
            currentRefreshRateText.gameObject.SetActive(false);
        }
            SettingsManager.Instance.temporalConfigSettings.refresh = refreshRates[currentRefresh];
        if (SettingsManager.Instance.temporalConfigSettings.vsync == 0)
        {
            Screen.SetResolution(SettingsManager.Instance.temporalConfigSettings.resW, SettingsManager.Instance.temporalConfigSettings.resH, fullscreen, refreshRates[currentRefresh]);
            Application.targetFrameRate = refreshRates[currentRefresh];
        }
        else
        {
            Screen.SetResolution(SettingsManager.Instance.temporalConfigSettings.resW, SettingsManager.Instance.temporalConfigSettings.resH, fullscreen);
        }
    }

    /// <summary>
    /// The label follows the stored flag. The screen mode is then re-applied at the current size
    /// and rate.
    /// </summary>
    public void FullScreenValueChangeCheck()
    {
        if (SettingsManager.Instance.temporalConfigSettings.fullscreen)
        {
            fullscreenDisableLabel.SetActive(false);
            fullscreenEnableLabel.SetActive(true);
        }
        else
        {
            fullscreenDisableLabel.SetActive(true);
            fullscreenEnableLabel.SetActive(false);
        }
        RefreshRateValueChangeCheck();
    }
    /// <summary>
    /// All three labels are cleared first, so a stored value other than 0, 1 or 2 leaves all of
    /// them hidden.
    /// </summary>
    public void VsyncValueChangeCheck()
    {
        vsyncEachTwoLabel.SetActive(false);
        vsyncEnableLabel.SetActive(false);
        vsyncDisableLabel.SetActive(false);

        if (SettingsManager.Instance.temporalConfigSettings.vsync == 0)
        {
            vsyncDisableLabel.SetActive(true);
            framerateParent.SetActive(true);
            NavigationOnShowRefresh();
        }
        else if (SettingsManager.Instance.temporalConfigSettings.vsync == 1)
        {
            vsyncEnableLabel.SetActive(true);
            framerateParent.SetActive(false);
            NavigationOnHideRefresh();
        }

        else if (SettingsManager.Instance.temporalConfigSettings.vsync == 2)
        {
            vsyncEachTwoLabel.SetActive(true);
            framerateParent.SetActive(false);
            NavigationOnHideRefresh();

        }

        QualitySettings.vSyncCount = SettingsManager.Instance.temporalConfigSettings.vsync;
    }

    /// <summary>
    /// The local copy and the stored flag are flipped together, so the following SetResolution call
    /// uses the new mode.
    /// </summary>
    public void ChangeFullscreen()
    {
        fullscreen = !fullscreen;
        SettingsManager.Instance.temporalConfigSettings.fullscreen = fullscreen;
        fullScreenText.text = fullscreen ? "Activado" : "Desactivado";
        FullScreenValueChangeCheck();

    }

    /// <summary>
    /// The vsync mode is stored and applied before the rate check, so that check's branch sees the
    /// new mode.
    /// </summary>
    public void ApplyVsync()
    {
        SettingsManager.Instance.temporalConfigSettings.vsync = vsyncAvailables[currentVsync];
        VsyncValueChangeCheck();
        RefreshRateValueChangeCheck();
    }

    private void UpdateFullScreenArrows()
    {
    }


    #region Changing resolution methods
    /// <summary>
    /// The index wraps from 0 to the last resolution.
    /// </summary>
    public void DecreaseResolution()
    {
        if (currentResolution > 0)
        {
            currentResolution -= 1;
        }
        else
        {
            currentResolution = resolutions.Count - 1;
        }

        ApplyResolution();
    }


    /// <summary>
    /// The index wraps from the last resolution back to 0.
    /// </summary>
    public void IncreaseResolution()
    {
        if (currentResolution < resolutions.Count - 1)
        {
            currentResolution += 1;
        }
        else
        {
            currentResolution = 0;
        }

        ApplyResolution();

    }

    /// <summary>
    /// SetResolution runs here with the new size. It runs again through ResolutionValueChangeCheck
    /// once the settings hold that size.
    /// </summary>
    protected void ApplyResolution()
    {
        Screen.SetResolution(resolutions[currentResolution].width, resolutions[currentResolution].height, fullscreen, refreshRates[currentRefresh]);
        currentResolutionText.text = resolutions[currentResolution].width.ToString() + "x" + resolutions[currentResolution].height.ToString();
        ResolutionValueChangeCheck();
    }
    #endregion
    #region Changing vsync methods

    public void DecreaseVsync()
    {
        if (currentVsync > 0)
        {
            currentVsync -= 1;
        }
        else
        {
            currentVsync = vsyncAvailables.Count - 1;
        }
        ApplyVsync();
    }


    public void IncreaseVsync()
    {
        if (currentVsync < vsyncAvailables.Count - 1)
        {
            currentVsync += 1;

        }
        else
        {
            currentVsync = 0;
        }
        ApplyVsync();
    }
    #endregion

    #region

    /// <summary>
    /// The index wraps from the first rate to the last one.
    /// </summary>
    public void DecreaseRefresh()
    {
        if (currentRefresh > 0)
        {
            currentRefresh -= 1;
        }
        else
        {
            currentRefresh = refreshRates.Count - 1;
        }
        ApplyRefresh();
    }

    /// <summary>
    /// The index wraps from the last rate back to the first one.
    /// </summary>
    public void IncreaseRefresh()
    {
        if (currentRefresh < refreshRates.Count - 1)
        {
            currentRefresh += 1;
        }
        else
        {
            currentRefresh = 0;
        }

        ApplyRefresh();

    }

    /// <summary>
    /// With the frame-rate row hidden, both resolution buttons go down straight to the save button,
    /// and the save button goes up to decResolutionButton. The other directions are copied from the
    /// current navigation so they are kept.
    /// </summary>
    public void NavigationOnHideRefresh()
    {
        Navigation incrResolutionNavigation = new Navigation
        {
            mode = Navigation.Mode.Explicit,
            selectOnUp = incrResolutionButton.navigation.selectOnUp,
            selectOnDown = pauseMenu.saveButton,
            selectOnLeft = incrResolutionButton.navigation.selectOnLeft,
            selectOnRight = incrResolutionButton.navigation.selectOnRight
        };
        incrResolutionButton.navigation = incrResolutionNavigation;

        Navigation decResolutionNavigation = new Navigation
        {
            mode = Navigation.Mode.Explicit,
            selectOnUp = decResolutionButton.navigation.selectOnUp,
            selectOnDown = pauseMenu.saveButton,
            selectOnLeft = decResolutionButton.navigation.selectOnLeft,
            selectOnRight = decResolutionButton.navigation.selectOnRight
        };
        decResolutionButton.navigation = decResolutionNavigation;

        Navigation saveNavigation = new Navigation
        {
            mode = Navigation.Mode.Explicit,
            selectOnUp = decResolutionButton,
            selectOnDown = pauseMenu.saveButton.navigation.selectOnDown,
            selectOnLeft = pauseMenu.backButton,
            selectOnRight = decResolutionButton.navigation.selectOnRight
        };
        pauseMenu.saveButton.navigation = saveNavigation;
    }


    /// <summary>
    /// With the frame-rate row shown, the resolution buttons go down to the rate buttons and the
    /// save button goes up to decRefresh.
    /// </summary>
    public void NavigationOnShowRefresh()
    {
        Navigation incrResolutionNavigation = new Navigation
        {
            mode = Navigation.Mode.Explicit,
            selectOnUp = incrResolutionButton.navigation.selectOnUp,
            selectOnDown = incrRefresh,
            selectOnLeft = incrResolutionButton.navigation.selectOnLeft,
            selectOnRight = incrResolutionButton.navigation.selectOnRight
        };
        incrResolutionButton.navigation = incrResolutionNavigation;

        Navigation decResolutionNavigation = new Navigation
        {
            mode = Navigation.Mode.Explicit,
            selectOnUp = decResolutionButton.navigation.selectOnUp,
            selectOnDown = decRefresh,
            selectOnLeft = decResolutionButton.navigation.selectOnLeft,
            selectOnRight = decResolutionButton.navigation.selectOnRight
        };
        decResolutionButton.navigation = decResolutionNavigation;

        Navigation saveNavigation = new Navigation
        {
            mode = Navigation.Mode.Explicit,
            selectOnUp = decRefresh,
            selectOnDown = pauseMenu.saveButton.navigation.selectOnDown,
            selectOnLeft = pauseMenu.backButton,
            selectOnRight = decResolutionButton.navigation.selectOnRight
        };
        pauseMenu.saveButton.navigation = saveNavigation;
    }

    /// <summary>
    /// Updates the rate display first, then stores and applies the rate.
    /// </summary>
    protected void ApplyRefresh()
    {
        if (refreshRates[currentRefresh] == 1000)
        {
            unlimitedRefreshRate.SetActive(true);
            currentRefreshRateText.gameObject.SetActive(false);
        }
        else
        {
            unlimitedRefreshRate.SetActive(false);
            currentRefreshRateText.gameObject.SetActive(true);
            currentRefreshRateText.text = refreshRates[currentRefresh].ToString();
        }
        RefreshRateValueChangeCheck();
    }
    #endregion

    public void ShowPanel(bool show)
    {
        transform.GetChild(0).gameObject.SetActive(show);
        isShown = show;
    }
}
