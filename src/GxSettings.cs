/*
 * Runs the graphics options panel. On Start it clamps the stored quality index into the range of
 * Unity's quality levels and shows the label for that level's name. It also sets the
 * post-processing, volumetric light and volumetric shadow label pairs from
 * SettingsManager.Instance.temporalConfigSettings. The quality arrows wrap the index and store it
 * in temporalConfigSettings at once, but Unity's quality level changes only in SaveSettings, which
 * also writes the config file. Awake finds the PauseMenu, whose save button navigation
 * InitSettings rewires.
 */
using CyvoDex.Systems;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

public class GxSettings : MonoBehaviour
{
    /// <summary>
    /// One label per known quality level name. SetQualityLevelUI activates at most one of them.
    /// </summary>
    public GameObject lowQualityText;
    public GameObject mediumQualityText;
    public GameObject veryHighQualityText;
    public GameObject highQualityText;
    public GameObject ultraQualityText;


    public Button incrQualityButton;

    public Button decQualityButton;

    public Button decVolumetric;

    /// <summary>
    /// Index into QualitySettings.names, kept between 0 and the last index.
    /// </summary>
    int currentQualityLevel;

    protected PauseMenu pauseMenu;

    [SerializeField]
    protected GameObject postprocessEnableLabel;
    [SerializeField]
    protected GameObject postprocessDisableLabel;
    [SerializeField]
    protected GameObject volumetricEnableLabel;
    [SerializeField]
    protected GameObject volumetricDisableLabel;
    [SerializeField]
    protected GameObject volumetricShadowEnableLabel;
    [SerializeField]
    protected GameObject volumetricShadowDisableLabel;

    public bool isShown;
    
    void Awake()
    {
        pauseMenu = FindObjectOfType<PauseMenu>();
    }

    void Start()
    {
        InitSettings();
    }

    public void InitSettings()
    {
        InitQualityLevels();
        InitPostProcessingLevel();
        InitVolumetricLevel();
        InitVolumetricShadowLevel();

        // Save button: up goes to decVolumetric, down goes to decQualityButton, and left goes to
        // the back button.
        Navigation navigation = new Navigation
        {
            mode = Navigation.Mode.Explicit,
            selectOnUp = decVolumetric,
            selectOnDown = decQualityButton,
            selectOnLeft = pauseMenu.backButton,
        };
        pauseMenu.saveButton.navigation = navigation;
    }
    #region QualityManagement

    private void SetQualityLevelUI()
    {
        lowQualityText.SetActive(false);
        mediumQualityText.SetActive(false);
        highQualityText.SetActive(false);
        veryHighQualityText.SetActive(false);
        ultraQualityText.SetActive(false);
        // The switch matches the level's name rather than its index. A name other than these five
        // leaves every label hidden.
        switch (QualitySettings.names[currentQualityLevel])
        {
            case "Low":
                lowQualityText.SetActive(true);
                break;

            case "Medium":
                mediumQualityText.SetActive(true);
                break;

            case "Very High":
                veryHighQualityText.SetActive(true);
                break;

            case "High":
                highQualityText.SetActive(true);
                break;

            case "Ultra":
                ultraQualityText.SetActive(true);
                break;
        }
    }
    private void InitQualityLevels()
    {
        // A stored value of 4 with only 3 levels becomes 2, and a negative value becomes 0.
        currentQualityLevel = Mathf.Clamp(SettingsManager.Instance.temporalConfigSettings.qualitySettings, 0, QualitySettings.names.Length - 1);
        SetQualityLevelUI();
        UpdateQuailtyArrows();
    }

    private void InitPostProcessingLevel()
    {
        RefreshPostprocessingCheck();

    }
    private void InitVolumetricLevel()
    {
        RefreshVolumetricCheck();
    }
    private void InitVolumetricShadowLevel()
    {
        RefreshVolumetricShadowCheck();
    }

    public void ChangePostProcessing()
    {
        // The flag is only stored here. The label pair is then refreshed to match it.
        SettingsManager.Instance.temporalConfigSettings.postProcessingSettings = !SettingsManager.Instance.temporalConfigSettings.postProcessingSettings;
        RefreshPostprocessingCheck();
    }

    protected void RefreshPostprocessingCheck()
    {
        if (SettingsManager.Instance.temporalConfigSettings.postProcessingSettings)
        {
            postprocessEnableLabel.SetActive(true);
            postprocessDisableLabel.SetActive(false);
        }
        else
        {
            postprocessEnableLabel.SetActive(false);
            postprocessDisableLabel.SetActive(true);
        }
    }

    /// <summary>
    /// This method and the volumetric shadow one below only show the stored flag. Nothing in this
    /// class changes either flag.
    /// </summary>
    protected void RefreshVolumetricCheck()
    {

        if (SettingsManager.Instance.temporalConfigSettings.volumetricLightsEnabled)
        {
            volumetricEnableLabel.SetActive(true);
            volumetricDisableLabel.SetActive(false);
        }
        else
        {
            volumetricEnableLabel.SetActive(false);
            volumetricDisableLabel.SetActive(true);
        }
    }

    protected void RefreshVolumetricShadowCheck()
    {

        if (SettingsManager.Instance.temporalConfigSettings.volumetricShadow)
        {
            volumetricShadowEnableLabel.SetActive(true);
            volumetricShadowDisableLabel.SetActive(false);
        }
        else
        {
            volumetricShadowEnableLabel.SetActive(false);
            volumetricShadowDisableLabel.SetActive(true);
        }
    }




    /// <summary>
    /// The index wraps from the last level back to 0. The level is stored but not applied until
    /// SaveSettings.
    /// </summary>
    public void IncreaseGxQuailityLevel()
    {
        if (currentQualityLevel < QualitySettings.names.Length - 1)
        {
            currentQualityLevel += 1;

        }
        else
        {
            currentQualityLevel = 0;
        }

        SetQualityLevelUI();
        SettingsManager.Instance.temporalConfigSettings.qualitySettings = currentQualityLevel;
    }

    private void UpdateQuailtyArrows()
    {
    }



    /// <summary>
    /// The index wraps from 0 to the last level.
    /// </summary>
    public void DecreaseGxQuailityLevel()
    {
        if (currentQualityLevel > 0)
        {
            currentQualityLevel -= 1;
        }
        else
        {
            currentQualityLevel = QualitySettings.names.Length - 1;
        }
        SetQualityLevelUI();
        SettingsManager.Instance.temporalConfigSettings.qualitySettings = currentQualityLevel;
    }
    
    public void ShowPanel(bool show)
    {
        transform.GetChild(0).gameObject.SetActive(show);
        isShown = show;
    }

    /// <summary>
    /// Applies the chosen level to Unity first, then saves the config file.
    /// </summary>
    public void SaveSettings()
    {
        QualitySettings.SetQualityLevel(currentQualityLevel);
        SettingsManager.Instance.SaveConfigSettingsFile();
    }

    #endregion
}
