/*
 * xUnit tests of the game's UI flows: inventory, notifications, tutorial tips, journal,
 * interactive screens, long texts and information notes. Most tests start from Scene, which builds
 * a camera, the managers and a notification manager on a fresh world; they then add their own
 * objects and drive them with key strokes, clicks, hovers and timed runs. The asserts read back
 * the time scale, active objects, animator flags and localized text. That text comes from string
 * tables in English by default and in French once that locale is selected.
 */
using System.Collections.Generic;
using CyvoDex.Audio;
using CyvoDex.Interactables;
using CyvoDex.LAF;
using CyvoDex.Player;
using CyvoDex.Systems;
using CyvoDex.Systems.Inventory;
using CyvoDex.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.Localization.Settings;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Xunit;

public class InventoryUiTests
{
    /// <summary>
    /// Builds the shared scene: the managers from SavegameTests, a MainCamera with an EventSystem,
    /// and one Systems object. That object holds settings, audio with a three-group mixer, input,
    /// post-processing with three volumes, and the pause, canvas and notification managers, with
    /// GamepadManager passed to Make as an extra type. It returns the notification manager captured
    /// in the callback.
    /// </summary>
    static NotificationManager Scene()
    {
        World.Fresh();
        SavegameTests.Managers();
        World.Make("Main Camera", go => go.tag = "MainCamera", typeof(Camera), typeof(EventSystem));
        NotificationManager n = null;
        World.Make("Systems", go =>
        {
            World.Events(go.AddComponent<SettingsManager>());
            go.AddComponent<AudioManager>().Set("scriptableObject", ScriptableObject.CreateInstance<AudioManagerScriptableObject>()).mixer = AudioMixer.Create("Mixer", "Music", "Sounds", "UI");
            go.AddComponent<PlayerInput>().actions = new PlayerControls().asset;
            World.Events(go.AddComponent<PlayerDeviceManager>());
            var pp = go.AddComponent<PostProcessingManager>();
            (pp.playingPostProcessing, pp.pausePostProcessing, pp.pcPostProcessing) = (go.AddComponent<Volume>(), go.AddComponent<Volume>(), go.AddComponent<Volume>());
            World.Events(go.AddComponent<PauseManager>());
            var cm = go.AddComponent<CanvasManager>().Set("fadeScreen", go.AddComponent<Image>());
            cm.pressPanel = go;
            go.AddComponent<Canvas>();
            // The notification's two texts and its image sit on separate objects; onItemAdded is
            // the localized prefix that is later read back as "Added to inventory:".
            n = go.AddComponent<NotificationManager>().Set("animator", go.AddComponent<Animator>()).Set("textAlone", new GameObject("Alone").AddComponent<TextMeshProUGUI>())
                .Set("textWithPicture", new GameObject("WithPicture").AddComponent<TextMeshProUGUI>()).Set("image", new GameObject("Image").AddComponent<Image>())
                .Set("onItemAdded", new LocalizedString("Notifications", "item_added"));
        }, typeof(GamepadManager));
        return n;
    }

    /// <summary>
    /// One key stroke: held for one Step, released on the next.
    /// </summary>
    static void Press(Key key)
    {
        Keyboard.current.Press(key);
        EngineLoop.Step();
        Keyboard.current.Release(key);
        EngineLoop.Step();
    }

    // The Inventory key shows the saved items paused, a click shows one, Back closes, an item action adds one.
    [Fact]
    public void InventoryKeyShowsSavedItemsAndActionAddsOne()
    {
        var notes = Scene();
        var assets = new GameObject("Assets");
        // The parent is inactive, so the item models, the cell and the render camera under it stay
        // inactive templates whose components do not run.
        assets.SetActive(false);
        GameObject Asset(string name) { var g = new GameObject(name); g.transform.SetParent(assets.transform); return g; }
        var items = new InventoryItemScriptableObject[3];
        for (int i = 0; i < 3; i++)
        {
            var it = items[i] = ScriptableObject.CreateInstance<InventoryItemScriptableObject>();
            (it.id, it.title, it.desc) = (i + 1, new LocalizedString("Items", $"item{i + 1}_title"), new LocalizedString("Items", $"item{i + 1}_desc"));
            (it.prefab = Asset("Model")).AddComponent<InventoryElement>();
            Resources.Register("InventoryItems/item" + i, it);
        }
        // The renderer material is registered under InventoryRenderer with no shader.
        Resources.Register("InventoryRenderer", new Material((Shader)null));
        var cell = Asset("Cell");
        cell.AddComponent<InventoryUIItem>().Set("title", cell.AddComponent<TextMeshProUGUI>()).Set("button", cell.AddComponent<Button>()).Set("image", cell.AddComponent<RawImage>());
        var cam = Asset("RenderCamera");
        cam.AddComponent<InventoryCamera>().Set("renderCamera", cam.AddComponent<Camera>());
        GameObject container = null, grid = null;
        TextMeshProUGUI title = null, desc = null;
        World.Make("Inventory", go =>
        {
            (container = new GameObject("Container")).transform.SetParent(go.transform);
            (grid = new GameObject("Grid")).transform.SetParent(container.transform);
            go.AddComponent<InventoryRenderer>().Set("container", container).Set("gridPanel", grid).Set("gridElement", cell).Set("cameraPrefab", cam)
                .Set("titleText", title = go.AddComponent<TextMeshProUGUI>()).Set("descText", desc = container.AddComponent<TextMeshProUGUI>());
            go.AddComponent<InventoryManager>();
        });
        EngineLoop.Step();
        // Items 0 and 2 are saved, so the grid should hold two cells: the first titled Key and the
        // second, items[2], titled Card.
        SavegameManager.Instance.SaveItemInInventory(items[0]);
        SavegameManager.Instance.SaveItemInInventory(items[2]);

        Press(Key.I);
        Assert.True(container.activeSelf);
        // Opening the inventory pauses the game by setting the time scale to 0.
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("Key", title.text);
        // 0.2 s is allowed for the cells and their rendered textures to appear.
        EngineLoop.Run(0.2f);
        var cells = grid.GetComponentsInChildren<InventoryUIItem>();
        Assert.Equal(2, cells.Length);
        Assert.All(cells, c => Assert.NotNull(c.GetComponent<RawImage>().texture));
        cells[1].GetComponent<Button>().Click();
        Assert.Equal(("Card", "An access card for the office."), (title.text, desc.text));
        Press(Key.Escape);
        Assert.False(container.activeSelf);
        Assert.Equal(1f, Time.timeScale);

        // Picking up items[1] saves it and shows the added-item prefix with its title, Phone, in
        // the text-only notification.
        World.Make("Pick up", go => go.AddComponent<InventoryItemAction>().Set("inventoryItem", items[1])).GetComponent<InventoryItemAction>().PerformAction();
        EngineLoop.Step();
        Assert.True(SavegameManager.Instance.IsItemInInventory(items[1]));
        Assert.Equal("Added to inventory: Phone", notes.Get<TextMeshProUGUI>("textAlone").text);
        World.NoErrors();
    }

    // Queued notifications show one after another for 4 s each (plus 1 s to hide), a translated one from its table.
    [Fact]
    public void NotificationsShowInTurn()
    {
        var notes = Scene();
        var sprite = new Sprite();
        EngineLoop.Step();
        // Three notifications are queued in one frame; the second has a sprite, so it should use
        // the pictured text and the image.
        notes.NewNotification("First");
        notes.NewNotification("Second", sprite);
        notes.NewNotificationTranslated("item_removed");
        EngineLoop.Step();
        var (alone, pictured, image, animator) = (notes.Get<TextMeshProUGUI>("textAlone"), notes.Get<TextMeshProUGUI>("textWithPicture"), notes.Get<Image>("image"), notes.GetComponent<Animator>());
        Assert.Equal(("First", true, false), (alone.text, alone.enabled, image.enabled));
        Assert.True(animator.GetBool("Show"));
        // Each notification shows for 4 s and takes 1 s to hide: Show is off after 4.1 s, the
        // second is up by 5.1 s, and the third, translated from item_removed, by 10.1 s.
        EngineLoop.Run(4.1f);
        Assert.False(animator.GetBool("Show"));
        EngineLoop.Run(1f);
        Assert.Equal(("Second", true, false, sprite), (pictured.text, image.enabled, alone.enabled, image.sprite));
        Assert.True(animator.GetBool("Show"));
        EngineLoop.Run(5f);
        Assert.Equal(("Removed from inventory:", true), (alone.text, alone.enabled));
        World.NoErrors();
    }

    // The panel fades its tips in, and the Run key fades the run tip out.
    [Fact]
    public void TutorialTipsShowAndRunHidesRunTip()
    {
        World.Fresh();
        TutorialPanel panel = null;
        World.Make("Tutorial", go =>
        {
            panel = go.AddComponent<TutorialPanel>();
            foreach (string name in new[] { "movementTip", "interactTip", "runTip", "jumpTip", "crouchTip", "inventoryTip", "journalTip" })
            {
                var tip = new GameObject(name).AddComponent<TutorialTip>();
                foreach (string part in new[] { "background", "keyboardPicture", "gamepadPicture" })
                    tip.Set(part, new GameObject(part).AddComponent<Image>()).Get<Image>(part).color = Color.clear;
                // The text sits on the tip's own object, which is why GetComponent<TextMeshPro>
                // reaches it below.
                tip.Set("text", tip.gameObject.AddComponent<TextMeshPro>()).Get<TextMeshPro>("text").alpha = 0;
                panel.Set(name, tip);
            }
        });
        TutorialTip Tip(string name) => panel.Get<TutorialTip>(name);
        panel.ShowRunTutorial();
        panel.ShowInteractTutorial();
        EngineLoop.Run(0.6f);
        // After 0.6 s the shown tips are fully faded in, with the background capped at alpha 0.3.
        Assert.Equal((0.3f, 1f, 1f), (Tip("runTip").Get<Image>("background").color.a, Tip("runTip").Get<Image>("keyboardPicture").color.a, Tip("interactTip").GetComponent<TextMeshPro>().alpha));
        // LeftShift is held and not released; within 0.2 s it fades the run tip out while the
        // interact tip stays shown.
        Keyboard.current.Press(Key.LeftShift);
        EngineLoop.Run(0.2f);
        Assert.Equal((0f, 0f), (Tip("runTip").Get<Image>("background").color.a, Tip("runTip").GetComponent<TextMeshPro>().alpha));
        Assert.Equal(1f, Tip("interactTip").Get<Image>("gamepadPicture").color.a);
        World.NoErrors();
    }

    // The quest shows at start and on the Journal key; JournalPressEvent fires its events, once when triggerJustOnce.
    [Fact]
    public void JournalKeyShowsQuestAndFiresEvents()
    {
        World.Fresh();
        int once = 0, every = 0, released = 0;
        Animator quest = null;
        World.Make("Journal", go =>
        {
            go.AddComponent<QuestUIManager>().Set("animator", quest = go.AddComponent<Animator>());
            // There are two JournalPressEvents on one object: the first fires onKeyPressed only
            // once, and the second fires it on every press.
            var a = go.AddComponent<JournalPressEvent>().Set("triggerJustOnce", true);
            a.Get<UnityEngine.Events.UnityEvent>("onKeyPressed").AddListener(() => once++);
            a.Get<UnityEngine.Events.UnityEvent>("onKeyCanceled").AddListener(() => released++);
            go.AddComponent<JournalPressEvent>().Get<UnityEngine.Events.UnityEvent>("onKeyPressed").AddListener(() => every++);
        });
        // The first Step on its own should set the quest's Show trigger; the trigger is then reset
        // so the J press can be checked separately.
        EngineLoop.Step();
        Assert.True(quest.GetTrigger("Show"));
        quest.ResetTrigger("Show");
        Press(Key.J);
        Assert.True(quest.GetTrigger("Show"));
        Press(Key.J);
        // After two J strokes, the once event has fired 1 time and the other 2, while
        // onKeyCanceled has fired on both releases, 2.
        Assert.Equal((1, 2, 2), (once, every, released));
        World.NoErrors();
    }

    // A screen pauses, takes the camera, enables its canvas and raises its event; Back gives control back; e-mails laid out.
    [Fact]
    public void ScreenTakesCameraAndBackGivesControlBack()
    {
        Scene();
        // French is selected before the e-mails are laid out, so their lines arrive translated.
        LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.GetLocale("fr");
        WalkingMovement player = null;
        World.Make("Player", go =>
        {
            (player = go.AddComponent<WalkingMovement>()).Set("controller", go.AddComponent<CharacterController>()).groundCheck = go.transform;
            go.AddComponent<AimManager>().playerBody = go.transform;
            new GameObject("Crosshair").AddComponent<Image>().gameObject.AddComponent<Crosshair>();
        });
        var texts = new List<string>();
        int entered = 0;
        EmailPC pc = null;
        GameObject content = null;
        World.Make("PC", go =>
        {
            pc = World.Events(go.AddComponent<EmailPC>());
            (pc.useOutline, pc.playerPosition, pc.uiCamera, pc.screenCanvas, pc.canvasGroup) = (false, new GameObject("Seat").transform, new GameObject("UI Camera").AddComponent<Camera>(), go.AddComponent<Canvas>(), go.AddComponent<CanvasGroup>());
            // The seat at (0, 1, 4), turned 90° about y, is where the camera is expected to move;
            // the canvas starts disabled so that its enabling can be checked.
            pc.playerPosition.SetPositionAndRotation(new Vector3(0, 1, 4), Quaternion.Euler(0, 90, 0));
            pc.screenCanvas.enabled = false;
            go.AddComponent<GraphicRaycaster>();
            var listener = go.AddComponent<GameEventListener>();
            listener.Event = pc.OnPlayerEnterScreenGE;
            listener.response.AddListener(() => entered++);
            var assets = new GameObject("Assets");
            assets.SetActive(false);
            var line = new GameObject("Line");
            var margin = new GameObject("Margin");
            line.transform.SetParent(assets.transform);
            margin.transform.SetParent(assets.transform);
            // Each laid-out line reports its text through OnUpdateString into texts, in layout
            // order.
            line.AddComponent<LocalizeStringEvent>().OnUpdateString.AddListener(texts.Add);
            var emails = new List<StoryEmailScriptableObject>();
            foreach (int i in new[] { 1, 2 })
            {
                var e = ScriptableObject.CreateInstance<StoryEmailScriptableObject>();
                (e.from, e.to, e.subject, e.body) = (new LocalizedString("Emails", $"email{i}_from"), new LocalizedString("Emails", $"email{i}_to"), new LocalizedString("Emails", $"email{i}_subject"), new LocalizedString("Emails", $"email{i}_body"));
                emails.Add(e);
            }
            go.AddComponent<EmailReader>().Set("contentEmailRefence", content = new GameObject("Content")).Set("mailTextContent", line).Set("emailScriptableObjectList", emails)
                .Set("emailMarginPrefab", margin).Set("emailDoubleMarginPrefab", margin);
        });
        EngineLoop.Run(0.1f);
        // The two e-mails give 15 children; texts 0 to 3 are the first e-mail's four fields, so 4
        // to 7 are the second e-mail's from, to, subject and body.
        Assert.Equal(15, content.transform.childCount);
        Assert.Equal(new[] { "De : boss@office", "À : you@office", "Objet : Tâche 2" }, texts.GetRange(4, 3));
        Assert.StartsWith("Bonjour,\nMerci de finir la tâche 2", texts[7]);

        var camera = Camera.main.transform;
        Vector3 start = camera.position;
        // Clicking the PC pauses the game, allows only the in-game canvas pause mode, enables the
        // screen canvas and disables the player, all within the same call.
        pc.OnClick();
        var pause = Object.FindObjectOfType<PauseManager>();
        Assert.Equal((0f, true, false), (Time.timeScale, pause.CanManagePause(PauseMode.InGameCanvas), pause.CanManagePause(PauseMode.PauseMenu)));
        Assert.True(pc.screenCanvas.enabled);
        Assert.False(player.enabled);
        EngineLoop.Run(1.1f);
        // After 1.1 s the camera has reached the seat, the enter event has fired once, and the
        // canvas manager's canvas uses the screen's UI camera.
        Assert.True(Vector3.Distance(new Vector3(0, 1, 4), camera.position) < 0.01f);
        Assert.Equal((1, pc.uiCamera), (entered, Object.FindObjectOfType<CanvasManager>().GetComponent<Canvas>().worldCamera));
        // Back unpauses and disables the screen canvas at once; 1.1 s later the player and its
        // controller are enabled again and the camera is back where it started.
        Press(Key.Escape);
        Assert.Equal((1f, false), (Time.timeScale, pc.screenCanvas.enabled));
        EngineLoop.Run(1.1f);
        Assert.True(player.enabled && player.GetComponent<CharacterController>().enabled);
        Assert.True(Vector3.Distance(start, camera.position) < 0.01f);
        World.NoErrors();
    }

    // Clicking a long text pauses and shows its title and body; Interact, or Back, closes it.
    [Fact]
    public void LongTextOpensPausedAndClosesOnInteractOrBack()
    {
        Scene();
        string title = null, body = null;
        LongTextUI ui = null;
        World.Make("Long text UI", go =>
        {
            var (t, b) = (go.AddComponent<LocalizeStringEvent>(), new GameObject("Body").AddComponent<LocalizeStringEvent>());
            t.OnUpdateString.AddListener(s => title = s);
            b.OnUpdateString.AddListener(s => body = s);
            ui = go.AddComponent<LongTextUI>().Set("titleStringEvent", t).Set("bodyStringEvent", b);
        });
        InteractableLongTextObject diary = null;
        World.Make("Diary", go =>
        {
            diary = go.AddComponent<InteractableLongTextObject>();
            (diary.useOutline, diary.title, diary.body) = (false, new LocalizedString("Notes", "longtext1_title"), new LocalizedString("Notes", "longtext1_body"));
        });
        EngineLoop.Step();
        Assert.False(ui.gameObject.activeSelf);
        // The same open and close runs twice, closing first with E and then with Escape; the 0.6 s
        // run separates the two rounds.
        foreach (Key close in new[] { Key.E, Key.Escape })
        {
            diary.OnClick();
            EngineLoop.Step();
            // Opening pauses the game and shows the title Diary and the body from the Notes table.
            Assert.Equal((0f, true, "Diary"), (Time.timeScale, ui.gameObject.activeSelf, title));
            Assert.StartsWith("Monday, rain again.", body);
            Press(close);
            Assert.Equal((1f, false), (Time.timeScale, ui.gameObject.activeSelf));
            EngineLoop.Run(0.6f);
        }
        World.NoErrors();
    }

    // A note within 5 units shows its definition, hides on exit or beyond 5, follows the locale; subtitle size follows the setting.
    [Fact]
    public void InformationNoteShowsDefinitionInSubtitles()
    {
        Scene();
        var player = World.Make("Player", go => go.tag = "Player");
        EngineLoop.Step();
        // bigSubtitles is set before the subtitles manager exists, so the sizes read after 0.1 s
        // are the big ones: 1600 by 250, with a text maximum of 100.
        SettingsManager.Instance.configSettings.bigSubtitles = true;
        SubtitlesManager subtitles = null;
        InformationNote note = null;
        World.Make("Subtitles", go =>
        {
            subtitles = go.AddComponent<SubtitlesManager>().Set("definitionAnimator", go.AddComponent<Animator>()).Set("definitionText", go.AddComponent<Text>()).Set("subtitlePanel", go);
            go.AddComponent<RectTransform>();
            note = new GameObject("Note").AddComponent<InformationNote>();
            (note.useOutline, note.onHoverText) = (false, new LocalizedString("Notes", "note1"));
            // The note is 4 units from the player at the origin, inside the 5-unit reach.
            note.transform.position = new Vector3(0, 0, 4);
        });
        EngineLoop.Run(0.1f);
        var (text, animator) = (subtitles.Get<Text>("definitionText"), subtitles.GetComponent<Animator>());
        Assert.Equal((new Vector2(1600, 250), 100), (subtitles.GetComponent<RectTransform>().sizeDelta, text.resizeTextMaxSize));
        note.OnHover();
        Assert.Equal(("A note on the fridge: buy milk.", true), (text.text, animator.GetBool("Show")));
        // Switching to French updates the shown definition without another hover.
        LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.GetLocale("fr");
        Assert.Equal("Une note sur le frigo : acheter du lait.", text.text);
        // At z -2 the player is 6 units from the note, beyond 5, so the hover hides the
        // definition.
        player.transform.position = new Vector3(0, 0, -2);
        note.OnHover();
        Assert.Equal((false, true), (animator.GetBool("Show"), animator.GetBool("Hide")));
        player.transform.position = Vector3.zero;
        // Back within reach, a hover followed by an exit also ends with Hide set and Show cleared.
        note.OnHover();
        note.OnExit();
        Assert.Equal((false, true), (animator.GetBool("Show"), animator.GetBool("Hide")));
        World.NoErrors();
    }
}
