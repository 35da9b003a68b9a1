/*
 * Tests for the menu layer: pause menu, exit panel, credits, input-device detection, gamepad
 * vibration, post-processing weights, and the link and quit buttons. Each test calls Scene with a
 * builder for its own objects. Scene registers a two-scene build, fills scene 1 with shared
 * managers and those objects, loads it and runs the loop briefly so the objects start. The test
 * then presses keys on virtual devices or calls menu methods directly. It advances simulated time
 * with EngineLoop.Step and Run and asserts the visible state after each stage. Every test finishes
 * with World.NoErrors.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using CyvoDex.Audio;
using CyvoDex.Systems;
using CyvoDex.Utils;
using EPOOutline;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class MenuTests
{
    // Loads scene "Story" (MainMenu is 0): managers, camera, input, event system, `build`'s objects; unset UI fields and events get objects.
    static void Scene(Action build = null)
    {
        World.Fresh();
        // MainMenu is registered without a builder, so loading it by name only gives an empty
        // scene whose name the pause test can check.
        SceneManager.RegisterScene("MainMenu", 0, null);
        // The builder runs when scene 1 loads, so every object here, including the test's own, is
        // created as part of that load.
        SceneManager.RegisterScene("Story", 1, () =>
        {
            SavegameTests.Managers();
            new GameObject("Settings", typeof(SettingsManager));
            new GameObject("Loader", typeof(SceneLoader));
            // Set returns the AudioManager, so the mixer with groups Music, Sounds and UI is
            // assigned on the same component after its scriptable object.
            new GameObject("Audio").AddComponent<AudioManager>().Set("scriptableObject", ScriptableObject.CreateInstance<AudioManagerScriptableObject>())
                .mixer = AudioMixer.Create("Mixer", "Music", "Sounds", "UI");
            new GameObject("Camera", typeof(Camera), typeof(UniversalAdditionalCameraData)).tag = "MainCamera";
            // One object carries the player input, both device managers and the event system; its
            // actions come from a new PlayerControls asset.
            new GameObject("Input", typeof(PlayerInput), typeof(PlayerDeviceManager), typeof(GamepadManager), typeof(EventSystem))
                .GetComponent<PlayerInput>().actions = new PlayerControls().asset;
            // The test's builder runs after the shared managers exist and before the fill loop
            // below, so its components also receive placeholders.
            build?.Invoke();
            // Passing true includes inactive objects, such as the credits object the credits test
            // deactivates in its builder.
            foreach (MonoBehaviour c in Object.FindObjectsOfType<MonoBehaviour>(true))
            {
                // Only components from the assembly that defines PauseMenu are wired; Unity and
                // library components are left untouched.
                if (c.GetType().Assembly != typeof(PauseMenu).Assembly) continue;
                World.Events(c);
                // Every wired component without children gets a child named Panel.
                if (c.transform.childCount == 0) new GameObject("Panel").transform.SetParent(c.transform);
                // The loop walks from the concrete type up to MonoBehaviour, so private serialized
                // fields of base classes are reached too; DeclaredOnly keeps each field from being
                // visited twice.
                for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && f.GetValue(c) == null && (f.FieldType == typeof(GameObject)
                            || typeof(Component).IsAssignableFrom(f.FieldType) && f.FieldType.Assembly == typeof(Component).Assembly))
                        {
                            // The placeholder is named after the field, carries a RectTransform
                            // and is parented under the component it serves.
                            var go = new GameObject(f.Name, typeof(RectTransform));
                            go.transform.SetParent(c.transform);
                            // A GameObject field gets the placeholder itself, and a component
                            // field gets a new component of the field's exact type added to it.
                            f.SetValue(c, f.FieldType == typeof(GameObject) ? go : go.AddComponent(f.FieldType));
                        }
            }
        });
        SceneManager.LoadScene(1);
        // A tenth of a second lets the new objects pass their startup before the test acts.
        EngineLoop.Run(0.1f);
    }

    // Pause opens the pause menu, the settings tabs show, Back leaves them and the menu, a removed device pauses, Main menu loads.
    [Fact]
    public void PauseMenuStopsTimeAndBackResumes()
    {
        // The menu is assigned inside the builder and read after the load, so it is captured here.
        PauseMenu menu = null;
        Scene(() =>
        {
            // One object per settings tab type, named after the type, so the later
            // FindObjectOfType calls find exactly these.
            foreach (Type t in new[] { typeof(PostProcessingManager), typeof(GameSettings), typeof(GxSettings), typeof(ScreenSettings),
                typeof(SoundSettings), typeof(ControlsSettings) })
                new GameObject(t.Name, t);
            new GameObject("Bank", typeof(Animator), typeof(BankAccount));
            menu = new GameObject("Menu", typeof(PauseMenu)).GetComponent<PauseMenu>();
            menu.subtitlesManager = new GameObject("Subtitles", typeof(SubtitlesManager)).GetComponent<SubtitlesManager>();
            menu.patchNotes = new GameObject("Notes", typeof(Animator));
            menu.Set("pauseManager", new GameObject("Pause", typeof(PauseManager)).GetComponent<PauseManager>());
        });
        // The gamepad is added before pausing so that removing it later, while the game runs, can
        // be observed.
        Gamepad pad = InputSystem.AddDevice<Gamepad>();
        // P is held for one step so the press registers, then released, and 0.6 s passes before
        // the asserts.
        Keyboard.current.Press(Key.P);
        EngineLoop.Step();
        Keyboard.current.Release(Key.P);
        EngineLoop.Run(0.6f);
        // While the pause menu is open, time is stopped and the audio listener is paused.
        Assert.Equal(0, Time.timeScale);
        Assert.True(menu.pausePanel.activeSelf && AudioListener.pause);
        menu.ShowSettings();
        Assert.True(menu.gameSelection.activeSelf && Object.FindObjectOfType<GameSettings>().isShown);
        menu.ShowGxSettings();
        Assert.True(menu.gxSeelection.activeSelf && Object.FindObjectOfType<GxSettings>().isShown && !menu.gameSelection.activeSelf);
        menu.ShowControlsSettings();
        // The controls tab shows its settings and hides the save button.
        Assert.True(Object.FindObjectOfType<ControlsSettings>().isShown && !menu.saveButton.gameObject.activeSelf);
        menu.ShowDisplaySettings();
        Assert.True(Object.FindObjectOfType<ScreenSettings>().isShown && !Object.FindObjectOfType<ControlsSettings>().isShown);
        // Two separate Escape presses are sent, each press and release in its own step; after them
        // the settings panel, the pause panel and the screen tab are all closed and time runs
        // again.
        for (int i = 0; i < 2; i++)
        {
            Keyboard.current.Press(Key.Escape);
            EngineLoop.Step();
            Keyboard.current.Release(Key.Escape);
            EngineLoop.Step();
        }
        Assert.False(menu.settingsPanel.activeSelf || menu.pausePanel.activeSelf || AudioListener.pause || Object.FindObjectOfType<ScreenSettings>().isShown);
        Assert.Equal(1, Time.timeScale);
        EngineLoop.Run(1);
        // Removing the gamepad while playing opens the pause menu by itself, without a key, and
        // stops time.
        InputSystem.RemoveDevice(pad);
        Assert.Equal(0, Time.timeScale);
        Assert.True(menu.pausePanel.activeSelf);
        // MainMenuButton loads scene 0 and leaves the time scale back at 1.
        menu.MainMenuButton();
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Equal(1, Time.timeScale);
        World.NoErrors();
    }

    // The exit panel shows an exit line of the current locale, never the same line twice in a row.
    [Fact]
    public void ExitPanelShowsAnotherLocalizedLine()
    {
        ExitPanel panel = null;
        Scene(() =>
        {
            // The string converts to a TableReference naming the Exit table; it is set through
            // Set.
            panel = new GameObject("Exit", typeof(ExitPanel)).GetComponent<ExitPanel>().Set("tableReference", (TableReference)"Exit");
            // The French locale is chosen inside the builder, so it is active before the panel
            // starts.
            LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.GetLocale("fr");
        });
        var lines = new List<string>();
        // Every localized value of the Exit table in the selected locale forms the set of allowed
        // lines.
        foreach (var entry in LocalizationSettings.StringDatabase.GetTable("Exit").Values) lines.Add(entry.LocalizedValue);
        var text = panel.Get<TMPro.TextMeshProUGUI>("exitText");
        string last = null;
        // Across 50 calls each shown line must be in the table and differ from the one before; the
        // first call is compared against null.
        for (int i = 0; i < 50; i++)
        {
            panel.ShowExitPanel();
            Assert.Contains(text.text, lines);
            Assert.NotEqual(last, text.text);
            last = text.text;
        }
        Assert.True(panel.Get<GameObject>("exitPanel").activeSelf);
        // This French line in the set confirms that the table was read in the French locale.
        Assert.Contains("Revenez vite.", lines);
        World.NoErrors();
    }

    // The credits scroll from 1 to 0 over timeToScroll and close 8 s later; Back closes them at once.
    [Fact]
    public void CreditsScrollThenClose()
    {
        Credits credits = null;
        Scene(() =>
        {
            credits = new GameObject("Credits", typeof(Credits)).GetComponent<Credits>();
            credits.timeToScroll = 2;
            credits.gameObject.SetActive(false);
        });
        credits.gameObject.SetActive(true);
        EngineLoop.Run(1.1f);
        // After 1.1 s of 2 s the value is about 1 − 1.1/2 = 0.45; the range up to 0.55 allows for
        // a start one step later.
        Assert.InRange(credits.scrollbar.value, 0.45f, 0.55f);
        // The total is now 10 s, 2 s scrolling plus 8 s waiting, so the credits are still open
        // with the value at 0; 0.3 s later they have closed.
        EngineLoop.Run(8.9f);
        Assert.Equal(0, credits.scrollbar.value);
        Assert.True(credits.gameObject.activeSelf);
        EngineLoop.Run(0.3f);
        Assert.False(credits.gameObject.activeSelf);
        // On closing, the value is reset to 1 and selection moves to the buttonOnBack object.
        Assert.Equal(1, credits.scrollbar.value);
        Assert.Same(credits.Get<GameObject>("buttonOnBack"), EventSystem.current.currentSelectedGameObject);
        // Reopened and halfway through scrolling, a single Escape press closes the credits in one
        // step and again resets the value.
        credits.gameObject.SetActive(true);
        EngineLoop.Run(1);
        Keyboard.current.Press(Key.Escape);
        EngineLoop.Step();
        Assert.False(credits.gameObject.activeSelf);
        Assert.Equal(1, credits.scrollbar.value);
        World.NoErrors();
    }

    // Gamepad input after the keyboard switches to CONTROLLER (event, GameEvent, DeviceSpecific), keyboard input switches back.
    [Fact]
    public void DeviceFollowsInput()
    {
        // The counters are captured by the listeners added in the builder and below.
        int matches = 0, raised = 0;
        Scene(() =>
        {
            var hint = new GameObject("Hint", typeof(DeviceSpecific)).GetComponent<DeviceSpecific>();
            // The hint asks for CONTROLLER, so its onMatch should fire when the controller becomes
            // the current device.
            hint.deviceSpecific = PlayerDevices.CONTROLLER;
            hint.onMatch.AddListener(() => matches++);
        });
        var devices = Object.FindObjectOfType<PlayerDeviceManager>();
        var seen = new List<PlayerDevices>();
        // DeviceChanged records each switch in order.
        devices.DeviceChanged += (s, d) => seen.Add(d);
        World.Make("Listener", go =>
        {
            var l = go.AddComponent<GameEventListener>();
            // The listener is tied to the manager's onControllerChanged game event and counts its
            // responses in raised.
            l.Event = devices.onControllerChanged;
            l.response.AddListener(() => raised++);
        });
        Assert.Equal(PlayerDevices.KEYBOARD, devices.currentDevice);
        // A button press on a newly added gamepad switches to CONTROLLER within one step; onMatch
        // and the game event each fire once.
        InputSystem.AddDevice<Gamepad>().Press(GamepadButton.South);
        EngineLoop.Step();
        Assert.Equal(PlayerDevices.CONTROLLER, devices.currentDevice);
        Assert.Equal((1, 1), (matches, raised));
        // A keyboard key switches back; both counters stay at 1, so neither fires on the switch
        // back, while DeviceChanged has now seen two switches.
        Keyboard.current.Press(Key.E);
        EngineLoop.Step();
        Assert.Equal(PlayerDevices.KEYBOARD, devices.currentDevice);
        Assert.Equal(new[] { PlayerDevices.CONTROLLER, PlayerDevices.KEYBOARD }, seen);
        Assert.Equal((1, 1), (matches, raised));
        World.NoErrors();
    }

    // A short vibration stops after 0.2 s and runs only with vibration on; OnEnableVibration vibrates until disabled, ten seconds at most.
    [Fact]
    public void GamepadVibratesOnlyWhenOn()
    {
        Scene();
        Gamepad pad = InputSystem.AddDevice<Gamepad>();
        GamepadManager.Instance.ShortVibration();
        // ShortVibration sets the motors at once, low to 0.1 and high to 0.5.
        Assert.Equal((0.1f, 0.5f), (pad.lowFrequencyMotorSpeed, pad.highFrequencyMotorSpeed));
        // The high motor is still at 0.5 after 0.15 s and at 0 after 0.25 s, which brackets a 0.2
        // s vibration.
        EngineLoop.Run(0.15f);
        Assert.Equal(0.5f, pad.highFrequencyMotorSpeed);
        EngineLoop.Run(0.1f);
        Assert.Equal(0, pad.highFrequencyMotorSpeed);
        // With vibration off in the config settings, ShortVibration leaves the motors at 0.
        SettingsManager.Instance.configSettings.vibration = false;
        GamepadManager.Instance.ShortVibration();
        Assert.Equal(0, pad.highFrequencyMotorSpeed);
        SettingsManager.Instance.configSettings.vibration = true;
        // An active object with OnEnableVibration keeps the low motor near 0.1 after 5 s.
        GameObject rumble = World.Make("Rumble", null, typeof(OnEnableVibration));
        EngineLoop.Run(5);
        Assert.InRange(pad.lowFrequencyMotorSpeed, 0.09f, 0.11f);
        // Deactivating the object stops the motor immediately.
        rumble.SetActive(false);
        Assert.Equal(0, pad.lowFrequencyMotorSpeed);
        // Once reactivated, the motor is back at 0 after 10.5 s, so the rumble lasts no more than
        // ten seconds.
        rumble.SetActive(true);
        EngineLoop.Run(10.5f);
        Assert.Equal(0, pad.lowFrequencyMotorSpeed);
        World.NoErrors();
    }

    // Pause and play cross-fade the volumes; the saved post-processing and outline flags apply; the drink effect shows only without post-processing.
    [Fact]
    public void PostProcessingFollowsPauseAndSettings()
    {
        Scene(() =>
        {
            new GameObject("PostProcessing", typeof(PostProcessingManager));
            // The effect image starts disabled.
            new GameObject("Effects", typeof(RawImage), typeof(EffectsOnScreen)).GetComponent<RawImage>().enabled = false;
            new GameObject("Camera2", typeof(Camera), typeof(UniversalAdditionalCameraData), typeof(PostProcessingInit));
        });
        var pp = Object.FindObjectOfType<PostProcessingManager>();
        var fx = Object.FindObjectOfType<EffectsOnScreen>();
        var camera2 = Object.FindObjectOfType<PostProcessingInit>().gameObject;
        // Toggling the second camera off and on re-runs its enable logic, after which it renders
        // post-processing.
        camera2.SetActive(false);
        camera2.SetActive(true);
        Assert.True(camera2.GetComponent<UniversalAdditionalCameraData>().renderPostProcessing);
        // With post-processing still on by default, the drink effect leaves the image disabled.
        fx.OnExoticDrink();
        Assert.False(fx.GetComponent<RawImage>().enabled);
        var settings = SettingsManager.Instance;
        // Post-processing off and outline off are each saved to their settings file before the
        // checks that read them.
        settings.temporalConfigSettings.postProcessingSettings = false;
        settings.SaveConfigSettingsFile();
        settings.gameSettings.outline = false;
        settings.SaveGameSettingsFile();
        // With post-processing off the drink effect enables the image and reaches endColor within
        // 1.1 s.
        fx.CheckToActivateExotic();
        EngineLoop.Run(1.1f);
        Assert.True(fx.GetComponent<RawImage>().enabled);
        Assert.Equal(fx.endColor, fx.GetComponent<RawImage>().color);
        // The outliner is created after outline=false was saved and is disabled one step later.
        var outliner = World.Make("Outlines", null, typeof(Outliner), typeof(OutlineInit)).GetComponent<Outliner>();
        EngineLoop.Step();
        Assert.False(outliner.enabled);
        var data = Camera.main.GetComponent<UniversalAdditionalCameraData>();
        // Halfway through the cross-fade (0.25 s) the pause weight is near 0.5, and the two
        // weights always sum to 1 to three decimals.
        pp.SwitchToPause();
        EngineLoop.Run(0.25f);
        Assert.InRange(pp.pausePostProcessing.weight, 0.4f, 0.6f);
        Assert.Equal(1, pp.pausePostProcessing.weight + pp.playingPostProcessing.weight, 3);
        // By 0.55 s the fade has ended: the pause volume is fully weighted and enabled, and the
        // main camera renders post-processing.
        EngineLoop.Run(0.3f);
        Assert.Equal((1f, 0f, true, true), (pp.pausePostProcessing.weight, pp.playingPostProcessing.weight, pp.pausePostProcessing.enabled, data.renderPostProcessing));
        // Switching back reverses the weights within 0.6 s, and the main camera then no longer
        // renders post-processing.
        pp.SwitchToPlay();
        EngineLoop.Run(0.6f);
        Assert.Equal((0f, 1f, true, false), (pp.pausePostProcessing.weight, pp.playingPostProcessing.weight, pp.playingPostProcessing.enabled, data.renderPostProcessing));
        World.NoErrors();
    }

    // OpenLink's button opens its URL; QuitButton's button and SceneLoader.QuitGame end the game.
    [Fact]
    public void LinkOpensAndQuitEnds()
    {
        Scene(() =>
        {
            new GameObject("Link", typeof(Button), typeof(OpenLink)).GetComponent<OpenLink>().url = "https://example.org/cyvodex";
            new GameObject("Quit", typeof(Button), typeof(QuitButton));
        });
        int quits = 0;
        Action count = () => quits++;
        // The counter is hooked to Application.quitting and removed before the count is checked.
        Application.quitting += count;
        Object.FindObjectOfType<OpenLink>().GetComponent<Button>().Click();
        Assert.Equal("https://example.org/cyvodex", Application.lastOpenedURL);
        // Opening the link does not request a quit.
        Assert.False(EngineLoop.QuitRequested);
        Object.FindObjectOfType<QuitButton>().GetComponent<Button>().Click();
        Assert.True(EngineLoop.QuitRequested);
        // The quit button and QuitGame each raise quitting once, giving the expected count of 2.
        SceneLoader.Instance.QuitGame();
        Application.quitting -= count;
        Assert.Equal(2, quits);
        World.NoErrors();
    }
}
