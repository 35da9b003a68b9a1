/*
 * Keeps one persistent owner of the player's settings. It loads two JSON files from
 * persistentDataPath once localization has initialised and applies them to graphics, camera
 * post-processing, audio and the selected locale. Config settings exist twice: menus edit
 * temporalConfigSettings, and SaveConfigSettingsFile copies that into configSettings before
 * writing, so calling CreateTemporalSettings again discards unsaved edits. A missing or empty file
 * is first written with defaults and then read back like an existing one. Loading ends by setting
 * isSavegameLoaded and raising savegameLoaded and onSettingsLoaded.
 */
using System.Collections;
using System.IO;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using CyvoDex.Systems;
using CyvoDex.Audio;

public class SettingsManager : MonoBehaviour
{
    public static SettingsManager Instance;
    public ConfigSettings configSettings = new();
    public ConfigSettings temporalConfigSettings = new();
    public GameplaySettings gameSettings = new();

    public bool loadCustomLanguage;
    public bool isSavegameLoaded;

    public event System.EventHandler<System.EventArgs> savegameLoaded;

    public GameEvent onSettingsLoaded;
    public GameEvent onSettingsSaved;

    void Awake()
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
    }
    IEnumerator Start()
    {
        // Waiting for localization lets the default game settings read the selected locale and
        // lets LoadGameSettings pick from the available locales.
        yield return LocalizationSettings.InitializationOperation;
        Instance.LoadSettings();
    }
    public void CreateTemporalSettings()
    {
        // The copy comes from configSettings, so any edits made to the temporary settings are
        // dropped.
        temporalConfigSettings = configSettings.Clone();
    }
    public void LoadSettings()
    {
        Instance.LoadConfigSettingsFile();
        Instance.LoadGameSettingsFile();
        CreateTemporalSettings();

        isSavegameLoaded = true;
        savegameLoaded?.Invoke(this, null);

        onSettingsLoaded.Raise();
    }

    public void LoadConfigSettingsFile()
    {
        string savePath = Application.persistentDataPath + "/ConfigSettings.json";
        // An empty file, as a crash while saving leaves it, is written anew like a missing one.
        if (!File.Exists(savePath) || new FileInfo(savePath).Length == 0)
        {
            Debug.Log("Create file at Path: " + savePath);
            configSettings = new ConfigSettings();
            temporalConfigSettings = new ConfigSettings();
            // Saving copies temporalConfigSettings, so both fields are reset first to write
            // defaults; the file is then read back below.
            SaveConfigSettingsFile();
        }
        
        StreamReader reader = new StreamReader(savePath);
        string json = reader.ReadToEnd();
        reader.Close();

        // temporalConfigSettings is not refreshed here; LoadSettings calls CreateTemporalSettings
        // afterwards to match it to the loaded values.
        configSettings = JsonUtility.FromJson<ConfigSettings>(json);

        LoadGxSettings();
        LoadPostProcessing();
        LoadSoundSettings();
    }
    public void LoadSoundSettings()
    {
        Debug.Log("Loaded Sound settings " + AudioManager.Instance?.ToString());
        AudioManager.Instance.SetMusicVolume(Instance.configSettings.musicLevel);
        AudioManager.Instance.SetUIVolume(Instance.configSettings.dialogueLevel);

        // Effects volume is skipped while timeScale is zero, which leaves it unchanged during a
        // pause.
        if (Time.timeScale != 0) AudioManager.Instance.SetEffectsVolume(Instance.configSettings.soundEffectsLevel);
    }
    public void LoadGameSettingsFile()
    {
        string savePath = Application.persistentDataPath + "/GameSettings.json";
        if (!File.Exists(savePath) || new FileInfo(savePath).Length == 0)
        {
            
            Debug.Log("Create file at Path: " + savePath);
            Debug.Log("Loading default settings");
            Debug.Log("Loading default lang: " +  LocalizationSettings.AvailableLocales.Locales.Count);
            gameSettings.language = "en";
            // FindLocale replaces "en" with the code of the locale already selected, but only once
            // that selection has finished; otherwise "en" stays.
            FindLocale();
            gameSettings.gamePadSensitivity = 80;
            gameSettings.mouseSensitivity = 30;
            gameSettings.invertedControls = false;
            gameSettings.outline = true;
            SaveGameSettingsFile();
        }

        StreamReader reader = new StreamReader(savePath);
        string json = reader.ReadToEnd();
        reader.Close();

        gameSettings = JsonUtility.FromJson<GameplaySettings>(json);
        LoadGameSettings();
    }

    public void LoadPostProcessing()
    {
        if (Camera.main.GetComponent<UniversalAdditionalCameraData>() != null) 
            Camera.main.GetComponent<UniversalAdditionalCameraData>().renderPostProcessing = configSettings.postProcessingSettings;
    }
    public void LoadGxSettings()
    {
        QualitySettings.SetQualityLevel(configSettings.qualitySettings);
        QualitySettings.vSyncCount = configSettings.vsync;
        Screen.SetResolution(configSettings.resW, configSettings.resH, configSettings.fullscreen);

        // The refresh value becomes a frame-rate cap only with vsync off; with vsync on, the
        // vSyncCount interval sets the pace.
        if (configSettings.vsync == 0) Application.targetFrameRate = configSettings.refresh;
    }
    public void LoadGameSettings()
    {
        // A missing, empty or unknown language keeps whatever locale localization selected at
        // startup.
        if(!string.IsNullOrEmpty(gameSettings.language))
        {
            LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.GetLocale(gameSettings.language) ?? LocalizationSettings.SelectedLocale;
        }
    }

    public void FindLocale()
    {
        var opr = LocalizationSettings.SelectedLocaleAsync;
        if (opr.IsDone)
        {
            // The loop finds the available locale equal to the selected one and stores its
            // identifier code, for example "fr" for a French locale.
            for (int i = 0; i < LocalizationSettings.AvailableLocales.Locales.Count; ++i)
            {
                var locale = LocalizationSettings.AvailableLocales.Locales[i];
                if (LocalizationSettings.SelectedLocale == locale)
                    gameSettings.language = locale.Identifier.Code;
            }
        }

    }

    public void SaveConfigSettingsFile()
    {
        if(configSettings == null)
        {
            configSettings = new ConfigSettings();
            temporalConfigSettings = new ConfigSettings();
        }
        // The temporary copy wins over configSettings, so saving commits menu edits: a slider that
        // set the temporary musicLevel to 0.4 makes the written file hold 0.4.
        configSettings = temporalConfigSettings.Clone();
        string json = JsonUtility.ToJson(configSettings);
        string savePath = Application.persistentDataPath + "/ConfigSettings.json";
        Debug.Log("Saved config file at: " + savePath);
        StreamWriter writer = new StreamWriter(savePath, false);
        writer.WriteLine(json);
        writer.Close();

        onSettingsSaved.Raise();
    }

    public void SaveGameSettingsFile()
    {

        // The game settings have no temporary copy, so gameSettings is written as it stands.
        string json = JsonUtility.ToJson(gameSettings);
        Debug.Log("Path " + Application.persistentDataPath + "/GameSettings.json");
        StreamWriter writer = new StreamWriter(Application.persistentDataPath + "/GameSettings.json", false);
        writer.WriteLine(json);
        writer.Close();

        onSettingsSaved.Raise();
    }
}
