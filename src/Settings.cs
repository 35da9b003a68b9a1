/*
 * Holds the serializable settings data. ConfigSettings keeps display, graphics, audio, vibration
 * and subtitle values, with the same defaults set both by its field initializers and by its
 * constructor. Clone copies every field into a new instance. GameplaySettings keeps sensitivities,
 * control inversion, the language code and the outline flag. The panels read and change these
 * through SettingsManager.Instance.temporalConfigSettings and gameSettings.
 */
using System;
using UnityEngine;

[System.Serializable]
public class ConfigSettings
{
    public bool volumetricShadow;

    public bool bigSubtitles;

    /// <summary>
    /// This is an index into Unity's quality levels. GxSettings clamps it, so the default 4 falls
    /// to the top level when fewer than five levels exist.
    /// </summary>
    public int qualitySettings = 4;
    public float musicLevel = 0.7f;
    public float soundEffectsLevel = 1f;
    public float dialogueLevel = 0.5f;
    public bool postProcessingSettings = true;
    public int resW = 1920;
    public int resH = 1080;
    /// <summary>
    /// In ScreenSettings, 1000 shows the unlimited label.
    /// </summary>
    public int refresh = 60;
    public bool volumetricLightsEnabled = true;
    public bool fullscreen = true;
    /// <summary>
    /// Passed to QualitySettings.vSyncCount. ScreenSettings offers 0, 1 and 2.
    /// </summary>
    public int vsync = 1;
    public bool vibration = true;

    public ConfigSettings()
    {

        qualitySettings = 4;
        musicLevel = 0.7f;
        soundEffectsLevel = 1f;
        dialogueLevel = 0.5f;
        postProcessingSettings = true;
        resW = 1920;
        resH = 1080;
        refresh = 60;
        volumetricLightsEnabled = true;
        volumetricShadow = false;
        fullscreen = true;
        vsync = 1;
        vibration = true;
        bigSubtitles = false;

    }
    /// <summary>
    /// Every field is a bool, int or float, so the copy shares no state with the original.
    /// </summary>
    public ConfigSettings Clone()
    {
        return new ConfigSettings
        {
            qualitySettings = this.qualitySettings,
            musicLevel = this.musicLevel,
            soundEffectsLevel = this.soundEffectsLevel,
            dialogueLevel = this.dialogueLevel,
            postProcessingSettings = this.postProcessingSettings,
            resW = this.resW,
            resH = this.resH,
            refresh = this.refresh,
            volumetricLightsEnabled = this.volumetricLightsEnabled,
            volumetricShadow = this.volumetricShadow,
            fullscreen = this.fullscreen,
            vsync = this.vsync,
            vibration = this.vibration,
            bigSubtitles = this.bigSubtitles
        };
    }
}

[System.Serializable]
public class GameplaySettings
{
    /// <summary>
    /// These are whole numbers, because the slider values are cast to int before they are stored.
    /// </summary>
    public int mouseSensitivity;
    public int gamePadSensitivity;
    public bool invertedControls;

    /// <summary>
    /// Locale identifier code, written from the selected locale by GameSettings.SaveSettings.
    /// </summary>
    public string language = "en";

    public bool outline = true;

}
