/*
 * Binds three volume sliders to the temporary config settings and to the audio volumes. Moving a
 * slider changes the sound at once, but the value stays unsaved until SaveSettings commits it
 * through SettingsManager. Start fills the sliders from the temporary settings and only then adds
 * their listeners. It also gives the pause menu's save button explicit navigation into the panel.
 */
using CyvoDex.Audio;
using UnityEngine;
using UnityEngine.UI;
using CyvoDex.Systems;

public class SoundSettings : MonoBehaviour
{
    [Header("Panel References")]
    public Slider musicSlider;
    public Slider soundEffectsSlider;
    public Slider uiSlider;

    public bool isShown;
    protected PauseMenu pauseMenu;

    void Awake()
    {
        pauseMenu = FindObjectOfType<PauseMenu>();
    }

    // Start is called before the first frame update
    void Start()
    {
        InitSoundValues();

        // Listeners are added after InitSoundValues, so the initial slider assignments do not
        // reach them; InitSoundValues pushes those values to the audio itself.
        musicSlider.onValueChanged.AddListener(delegate { MusicVolumeChange(); });
        soundEffectsSlider.onValueChanged.AddListener(delegate { SoundsVolumeChange(); });
        uiSlider.onValueChanged.AddListener(delegate { UIVolumeChange(); });
    }
    void OnDestroy()
    {
        musicSlider.onValueChanged.RemoveAllListeners();
        soundEffectsSlider.onValueChanged.RemoveAllListeners();
        uiSlider.onValueChanged.RemoveAllListeners();
    }
    public void InitSoundValues()
    {
        musicSlider.value = SettingsManager.Instance.temporalConfigSettings.musicLevel;
        soundEffectsSlider.value = SettingsManager.Instance.temporalConfigSettings.soundEffectsLevel;
        uiSlider.value = SettingsManager.Instance.temporalConfigSettings.dialogueLevel;

        // Up from Save reaches the effects slider, down goes to the music slider and left goes to
        // the pause menu's back button.
        Navigation navigation = new() { mode = Navigation.Mode.Explicit, selectOnUp = soundEffectsSlider, selectOnDown = musicSlider, selectOnLeft = pauseMenu.backButton};
        pauseMenu.saveButton.navigation = navigation;

        MusicVolumeChange();
        SoundsVolumeChange();
        UIVolumeChange();
    }
    public void MusicVolumeChange()
    {
        SettingsManager.Instance.temporalConfigSettings.musicLevel = musicSlider.value;
        AudioManager.Instance.SetMusicVolume(musicSlider.value);
    }
    public void UIVolumeChange()
    {
        SettingsManager.Instance.temporalConfigSettings.dialogueLevel = uiSlider.value;
        AudioManager.Instance.SetUIVolume(uiSlider.value);
    }

    public void SoundsVolumeChange()
    {
        SettingsManager.Instance.temporalConfigSettings.soundEffectsLevel = soundEffectsSlider.value;
        AudioManager.Instance.SetEffectsVolume(soundEffectsSlider.value);
    }

    public void ShowPanel(bool show)
    {
        // Only the first child is toggled, so this component keeps running while the panel is
        // hidden.
        transform.GetChild(0).gameObject.SetActive(show);

        isShown = show;
    }
    public void SaveSettings()
    {
        SettingsManager.Instance.temporalConfigSettings.soundEffectsLevel = soundEffectsSlider.value;
        SettingsManager.Instance.temporalConfigSettings.dialogueLevel = uiSlider.value;

        SettingsManager.Instance.SaveConfigSettingsFile();
    }
}
