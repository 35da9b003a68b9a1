/*
 * Exercises the settings flow. Scene builds the managers on one camera object and, when given a
 * panel type, the panel itself, with its GameObject, text and selectable fields filled by
 * reflection. Each test starts from World.Fresh and runs the engine so SettingsManager loads or
 * creates ConfigSettings.json and GameSettings.json. It then drives a panel's methods and checks
 * the engine state (quality, vsync, screen, mixer, locale) and the JSON written. After an engine
 * reset the persistent data path is set again, so the second start reads the first start's files.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using CyvoDex.Audio;
using CyvoDex.Systems;
using EPOOutline;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.InputSystem;
using UnityEngine.Localization.Settings;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Xunit;

public class SettingsTests
{
    // The menu scene's managers (audio and its mixer, main camera, SettingsManager, the pause menu's buttons); with a panel,
    // run until the settings are loaded, then the panel with its labels and controls under a hidden first child.
    static Component Scene(System.Type panel = null)
    {
        World.Make("Managers", go =>
        {
            // The mixer is created with the groups Master, Music, Sounds and UI. The tests read
            // its exposed MusicVolume, EffectsVolume and UIVolume values.
            go.AddComponent<AudioManager>().Set("scriptableObject", ScriptableObject.CreateInstance<AudioManagerScriptableObject>())
                .mixer = AudioMixer.Create("Mixer", "Master", "Music", "Sounds", "UI");
            World.Events(go.AddComponent<SettingsManager>());
            // The tag makes Camera.main resolve to this object, and the post-processing and
            // outline checks read their components from it.
            go.tag = "MainCamera";
            go.AddComponent<Camera>(); go.AddComponent<UniversalAdditionalCameraData>(); go.AddComponent<Outliner>();
            var menu = go.AddComponent<PauseMenu>();
            // The pause menu is added disabled, so it gets no update calls during the test, with
            // its save and back buttons filled in.
            menu.enabled = false;
            menu.saveButton = new GameObject("Save").AddComponent<Button>();
            menu.backButton = new GameObject("Back").AddComponent<Button>();
        });
        if (panel == null) return null;
        // Running 0.1 s first lets SettingsManager load before the panel exists, so the panel
        // starts with the loaded settings.
        EngineLoop.Run(0.1f);
        Component p = null;
        World.Make(panel.Name, go =>
        {
            var content = new GameObject("Content");
            content.transform.SetParent(go.transform);
            // Content is inactive; the controls test expects ShowPanel to activate this first
            // child.
            content.SetActive(false);
            p = World.Events(go.AddComponent(panel));
            // Every instance field, public or not, of type GameObject, TextMeshProUGUI or any
            // Selectable gets its own child named after the field. A GameObject field receives the
            // child itself, and any other field gets a component of its type added to the child,
            // so each field points at a distinct object the assertions can check.
            foreach (FieldInfo f in panel.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (f.FieldType == typeof(GameObject) || f.FieldType == typeof(TextMeshProUGUI) || typeof(Selectable).IsAssignableFrom(f.FieldType))
                {
                    var g = new GameObject(f.Name);
                    g.transform.SetParent(content.transform);
                    f.SetValue(p, f.FieldType == typeof(GameObject) ? g : g.AddComponent(f.FieldType));
                }
        });
        // A second run lets the panel start with its fields already wired.
        EngineLoop.Run(0.1f);
        return p;
    }

    // The first start writes and applies the defaults; the next one applies what is in the files and raises onSettingsLoaded.
    [Fact]
    public void StartCreatesDefaultsThenAppliesSavedSettings()
    {
        World.Fresh();
        Scene();
        EngineLoop.Run(0.1f);
        // With no files present, the defaults are expected to be written as quality 4 and language
        // en, and quality 4 is applied.
        Assert.Equal(4, JsonUtility.FromJson<ConfigSettings>(File.ReadAllText(Path.Combine(World.Data, "ConfigSettings.json"))).qualitySettings);
        Assert.Equal("en", JsonUtility.FromJson<GameplaySettings>(File.ReadAllText(Path.Combine(World.Data, "GameSettings.json"))).language);
        Assert.Equal(4, QualitySettings.GetQualityLevel());
        AudioMixer mixer = AudioManager.Instance.mixer;
        mixer.GetFloat("MusicVolume", out float music); mixer.GetFloat("UIVolume", out float ui); mixer.GetFloat("EffectsVolume", out float fx);
        // Mixer values are decibels from 20·log10(level): 0.7 gives about -3.1 dB and 0.5 about
        // -6.0 dB. The expected 0 dB for effects is what the formula gives for a level of 1.
        Assert.Equal((Mathf.Log10(0.7f) * 20, Mathf.Log10(0.5f) * 20, 0f), (music, ui, fx));

        // Overwriting both files between starts makes the second start apply these values: music
        // 0.5, quality 1, vsync off, 144 refresh, 1280×720, no post-processing and French.
        File.WriteAllText(Path.Combine(World.Data, "ConfigSettings.json"), JsonUtility.ToJson(new ConfigSettings { musicLevel = 0.5f, qualitySettings = 1, vsync = 0, refresh = 144, resW = 1280, resH = 720, postProcessingSettings = false }));
        File.WriteAllText(Path.Combine(World.Data, "GameSettings.json"), JsonUtility.ToJson(new GameplaySettings { language = "fr" }));
        EngineLoop.Reset();
        Application.SetPersistentDataPath(World.Data);
        Scene();
        // The listener is made after Scene but before the run, so it is registered before
        // onSettingsLoaded is raised. The count of 1 checks that the event fires once per start.
        int raised = 0;
        World.Make("Listener", go =>
        {
            var l = go.AddComponent<GameEventListener>();
            l.Event = SettingsManager.Instance.onSettingsLoaded;
            l.response.AddListener(() => raised++);
        });
        EngineLoop.Run(0.1f);
        AudioManager.Instance.mixer.GetFloat("MusicVolume", out music);
        Assert.Equal(Mathf.Log10(0.5f) * 20, music);
        // The 144 refresh is expected as Application.targetFrameRate, and vsync 0 as vSyncCount.
        Assert.Equal((1, 0, 1280, 720, 144), (QualitySettings.GetQualityLevel(), QualitySettings.vSyncCount, Screen.width, Screen.height, Application.targetFrameRate));
        Assert.False(Camera.main.GetComponent<UniversalAdditionalCameraData>().renderPostProcessing);
        Assert.Equal("fr", LocalizationSettings.SelectedLocale.Identifier.Code);
        Assert.Equal(1, raised);
        World.NoErrors();
    }

    // Quality wraps from the last level to the first and shows its label; post-processing flips; SaveSettings applies and writes.
    [Fact]
    public void GraphicsPanelWrapsQualityAndSaves()
    {
        World.Fresh();
        // Five named levels make index 4 the last, so the panel starts on Ultra (the default 4),
        // and one increase wraps it to index 0, Low.
        QualitySettings.SetNames("Low", "Medium", "High", "Very High", "Ultra");
        var gx = (GxSettings)Scene(typeof(GxSettings));
        Assert.True(gx.ultraQualityText.activeSelf);
        gx.IncreaseGxQuailityLevel();
        Assert.Equal((true, false), (gx.lowQualityText.activeSelf, gx.ultraQualityText.activeSelf));
        gx.ChangePostProcessing();
        Assert.Equal((false, true), (gx.Get<GameObject>("postprocessEnableLabel").activeSelf, gx.Get<GameObject>("postprocessDisableLabel").activeSelf));
        // The test relies on SaveSettings to apply level 0 and to write it together with
        // post-processing off.
        gx.SaveSettings();
        Assert.Equal(0, QualitySettings.GetQualityLevel());
        var saved = JsonUtility.FromJson<ConfigSettings>(File.ReadAllText(Path.Combine(World.Data, "ConfigSettings.json")));
        Assert.Equal((0, false), (saved.qualitySettings, saved.postProcessingSettings));
        World.NoErrors();
    }

    // The display panel applies resolution, vsync and refresh at once and keeps them in the temporary config.
    [Fact]
    public void ScreenPanelAppliesAtOnce()
    {
        World.Fresh();
        // Three 16:9 modes at 60 Hz. The integer w*9/16 gives heights of 720, 1080 and 1440, and
        // one increase is expected to end on the largest.
        Screen.SetResolutions(new[] { 1280, 1920, 2560 }.Select(w => new Resolution { width = w, height = w * 9 / 16, refreshRate = 60 }).ToArray());
        var screen = (ScreenSettings)Scene(typeof(ScreenSettings));
        // The later assertions see the panel's changes through this reference, which is taken
        // before the changes are made.
        ConfigSettings temp = SettingsManager.Instance.temporalConfigSettings;
        screen.IncreaseResolution();
        Assert.Equal((2560, 1440, 2560, 1440), (Screen.width, Screen.height, temp.resW, temp.resH));
        GameObject refreshRow = screen.Get<GameObject>("framerateParent");
        // One increase is expected to give a vSyncCount of 2 and hide the refresh row, as Unity
        // ignores targetFrameRate while vSyncCount is above 0. The next increase wraps to 0 and
        // shows the row again.
        screen.IncreaseVsync();
        Assert.Equal((2, false), (QualitySettings.vSyncCount, refreshRow.activeSelf));
        screen.IncreaseVsync();
        Assert.Equal((0, true), (QualitySettings.vSyncCount, refreshRow.activeSelf));
        // Two decreases from the loaded refresh are expected to reach 1000. That value is shown by
        // the unlimited label instead of the number text.
        screen.DecreaseRefresh();
        screen.DecreaseRefresh();
        Assert.Equal((1000, 1000), (temp.refresh, Application.targetFrameRate));
        Assert.Equal((true, false), (screen.Get<GameObject>("unlimitedRefreshRate").activeSelf, screen.currentRefreshRateText.gameObject.activeSelf));
        World.NoErrors();
    }

    // The sound sliders set the mixer in dB and the temporary config; SaveSettings writes them.
    [Fact]
    public void SoundSlidersSetMixerAndSave()
    {
        World.Fresh();
        var sound = (SoundSettings)Scene(typeof(SoundSettings));
        // Setting a value raises the slider's change event, which the panel turns into mixer
        // decibels. For example, 0.3 gives 20·log10 0.3, about -10.5 dB.
        sound.musicSlider.value = 0.3f;
        sound.soundEffectsSlider.value = 0.2f;
        sound.uiSlider.value = 0.1f;
        foreach (var (name, level) in new[] { ("MusicVolume", 0.3f), ("EffectsVolume", 0.2f), ("UIVolume", 0.1f) })
        {
            AudioManager.Instance.mixer.GetFloat(name, out float db);
            Assert.Equal(Mathf.Log10(level) * 20, db);
        }
        sound.SaveSettings();
        var saved = JsonUtility.FromJson<ConfigSettings>(File.ReadAllText(Path.Combine(World.Data, "ConfigSettings.json")));
        // The UI slider's value is stored as dialogueLevel.
        Assert.Equal((0.3f, 0.2f, 0.1f), (saved.musicLevel, saved.soundEffectsLevel, saved.dialogueLevel));
        World.NoErrors();
    }

    // The game panel switches the language live, flips its toggles (inverted controls rebinds the aim) and writes GameSettings.json.
    [Fact]
    public void GamePanelSwitchesLanguageTogglesAndSaves()
    {
        World.Fresh();
        // The saved language es-ES is the starting point, and one NextLang is expected to move to
        // en.
        File.WriteAllText(Path.Combine(World.Data, "GameSettings.json"), JsonUtility.ToJson(new GameplaySettings { language = "es-ES" }));
        string told = null;
        // The detector exists before the scene, so it sees the language change the panel makes and
        // records the new code.
        World.Make("Detector", null, typeof(LanguageChangeDetector)).GetComponent<LanguageChangeDetector>().onLanguageChanged.AddListener(code => told = code);
        var game = (GameSettings)Scene(typeof(GameSettings));
        var aim = World.Make("Aim", null, typeof(AimManager)).GetComponent<AimManager>();
        // One step starts the aim manager. OnSavegameLoaded is then called by hand, because no
        // SavegameManager is built here.
        EngineLoop.Step();
        aim.OnSavegameLoaded();
        SettingsManager sm = SettingsManager.Instance;
        game.NextLang();
        Assert.Equal(("en", "en"), (LocalizationSettings.SelectedLocale.Identifier.Code, told));
        // Each toggle flips once from the loaded state. The expected results mean subtitles and
        // inverted controls start off, while vibration and outline start on, and turning outline
        // off disables the camera's Outliner.
        game.ChangeSubtitles(); game.ChangeVibration(); game.ChangeOutline(); game.ChangeInvertControls();
        Assert.Equal((true, false, false, true, false), (sm.temporalConfigSettings.bigSubtitles, sm.temporalConfigSettings.vibration,
            sm.gameSettings.outline, sm.gameSettings.invertedControls, Camera.main.GetComponent<Outliner>().enabled));
        foreach (string on in new[] { "subtitleEnable", "vibrationDisable", "outlineDisable", "invertControlsEnable" })
            Assert.True(game.Get<GameObject>(on + "Label").activeSelf);
        foreach (string off in new[] { "subtitleDisable", "vibrationEnable", "outlineEnable", "invertControlsDisable" })
            Assert.False(game.Get<GameObject>(off + "Label").activeSelf);
        // OnSavegameLoaded ran before the toggle. So userGrab being set by the right button shows
        // that inverted controls took effect at once.
        Mouse.current.Press(Mouse.current.rightButton);
        EngineLoop.Step();
        Assert.Equal((true, false), (aim.Get<bool>("userGrab"), aim.Get<bool>("userThrow")));
        // The maximum is raised to 100 first, because a Slider's default maximum of 1 would clamp
        // 55 and 66.
        game.mouseSlider.maxValue = game.gamePadSlider.maxValue = 100;
        game.mouseSlider.value = 55; game.gamePadSlider.value = 66;
        Assert.Equal((55, 66), (sm.gameSettings.mouseSensitivity, sm.gameSettings.gamePadSensitivity));
        game.SaveSettings();
        Assert.Equal("en", JsonUtility.FromJson<GameplaySettings>(File.ReadAllText(Path.Combine(World.Data, "GameSettings.json"))).language);
        World.NoErrors();
    }

    // The controls panel shows itself and swaps the gamepad view with the keyboard and mouse views.
    [Fact]
    public void ControlsPanelShowsAndToggles()
    {
        World.Fresh();
        var controls = (ControlsSettings)Scene(typeof(ControlsSettings));
        // ShowPanel(true) is expected to set isShown and activate the first child, the hidden
        // Content built by Scene.
        controls.ShowPanel(true);
        Assert.True(controls.isShown && controls.transform.GetChild(0).gameObject.activeSelf);
        GameObject pad = controls.Get<GameObject>("gamepadObject"), keys = controls.Get<GameObject>("keyboardObject"), mouse = controls.Get<GameObject>("mouseObject");
        // With the gamepad view hidden, Toggle is expected to show it and hide both the keyboard
        // and mouse views.
        pad.SetActive(false);
        controls.Toggle();
        Assert.Equal((true, false, false), (pad.activeSelf, keys.activeSelf, mouse.activeSelf));
    }

    // The Steam client's language picks the startup locale; an unmapped one leaves the choice to Localization's first locale.
    [Fact]
    public void SteamLanguagePicksStartupLocale()
    {
        // french maps to fr, while german is expected to fall through to en. Whichever locale is
        // chosen is also written as the saved language.
        foreach (var (language, code) in new[] { ("french", "fr"), ("german", "en") })
        {
            World.Fresh();
            SteamClientHost.Start(76561197960287930UL, "Tester", language);
            // The selector is added before the scene, so it is consulted when the locale is first
            // chosen at startup.
            LocalizationSettings.StartupLocaleSelectors.Add(new StartupSelector());
            World.Make("Steam", null, typeof(SteamManager));
            Scene();
            EngineLoop.Run(0.1f);
            Assert.Equal(code, LocalizationSettings.SelectedLocale.Identifier.Code);
            Assert.Equal(code, JsonUtility.FromJson<GameplaySettings>(File.ReadAllText(Path.Combine(World.Data, "GameSettings.json"))).language);
        }
    }
}
