/*
 * Drives the story flow in a simulated engine: the loading screen with its tips and skip, chapter
 * selection and the continue button, checkpoint restore and the hand-off to the next chapter, and
 * the localized chapter texts. Each test starts from World.Fresh, builds scene objects with
 * World.Make, advances time through EngineLoop and presses keys on the current keyboard. Loader is
 * shared: it registers the scenes, puts the scene loader and loading screen in place, and returns
 * a step that completes a load already started, so tests call it after the action that begins the
 * load. Every test ends by asserting that the engine logged no errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyvoDex.Collectibles;
using CyvoDex.Interactables;
using CyvoDex.LAF;
using CyvoDex.Player;
using CyvoDex.Systems;
using CyvoDex.UI;
using PixelCrushers.DialogueSystem;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class StoryTests
{
    // Scenes that each hold a main camera, the persistent scene loader and loading screen; returns a step that finishes the load with Skip.
    static Func<string> Loader(params string[] scenes)
    {
        // Each scene's build index is its position in the argument list, and its builder adds a
        // camera tagged MainCamera, so every scene loaded later has a main camera of its own.
        for (int i = 0; i < scenes.Length; i++) SceneManager.RegisterScene(scenes[i], i, () => new GameObject("Camera", typeof(Camera)).tag = "MainCamera");
        // The starting scene also needs a main camera before any load happens.
        World.Make("Camera", g => g.tag = "MainCamera", typeof(Camera));
        // World.Events fills each GameEvent field left empty on the loader with its own event
        // asset.
        World.Make("Loader", g => World.Events(g.AddComponent<SceneLoader>()));
        World.Make("Loading", g =>
        {
            // Kid makes a child of the loading screen object with the given components, so every
            // UI reference the screen needs lives under it.
            GameObject Kid(params Type[] t) { var k = new GameObject("Kid", t); k.transform.SetParent(g.transform); return k; }
            // The tip table is named Tips; the first test reads that same table to check that each
            // shown tip comes from it.
            g.AddComponent<LoadingUI>().Set("background", g.AddComponent<Image>()).Set("tableReference", (UnityEngine.Localization.Tables.TableReference)"Tips")
                .Set("nextTipGO", Kid()).Set("startGO", Kid()).Set("skipGO", Kid()).Set("images", new[] { Kid(), Kid() })
                .Set("keepPressImages", new List<Image> { Kid(typeof(Image)).GetComponent<Image>() }).Set("keepPressText", Kid(typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>())
                .Set("spinnerAnimator", Kid(typeof(Animator)).GetComponent<Animator>()).Set("textAnimator", Kid(typeof(Animator)).GetComponent<Animator>())
                .Set("tipsText", Kid(typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
        });
        // The returned step expects a load already in progress: three seconds let it finish, one
        // Space press skips, and 3.2 seconds more cover the wait before activation, which the
        // first test places between 2.9 and 3.1 seconds after the press.
        return () =>
        {
            EngineLoop.Run(3);
            // The key is held for exactly one engine step, so the press is seen once and released
            // before the wait.
            Keyboard.current.Press(Key.Space); EngineLoop.Step(); Keyboard.current.Release(Key.Space);
            EngineLoop.Run(3.2f);
            return SceneManager.GetActiveScene().name;
        };
    }

    [Fact]
    public void LoadingScreenShowsTipsAndSkipActivatesTheScene()
    {
        World.Fresh();
        Loader("Level");
        // A short run lets the created objects start, so LoadingUI.Instance is set before it is
        // read.
        EngineLoop.Run(0.1f);
        LoadingUI ui = LoadingUI.Instance;
        // All localized values of the Tips table, in table order, used to check that a shown tip
        // belongs to it.
        var tips = LocalizationSettings.StringDatabase.GetTable("Tips").Values.Select(v => v.LocalizedValue).ToList();
        var raised = new List<string>();
        SceneLoader.Instance.onSceneLoading += (s, e) => raised.Add("loading");
        SceneLoader.Instance.onSceneLoaded += (s, e) => raised.Add("loaded");
        SceneLoader.Instance.LoadSceneAsync("Level");
        // Starting the load shows the text animator and a tip at once, with no time passed.
        Assert.True(ui.textAnimator.GetBool("Show"));
        Assert.Contains(ui.tipsText.text, tips);
        // Two seconds are enough for the load to finish: both events fire, loading before loaded,
        // and the start prompt turns on.
        EngineLoop.Run(2);
        Assert.Equal(new[] { "loading", "loaded" }, raised);
        Assert.True(ui.Get<GameObject>("startGO").activeSelf);
        string tip = ui.tipsText.text;
        // One Enter press must swap the tip for a different one from the same table.
        Keyboard.current.Press(Key.Enter); EngineLoop.Step(); Keyboard.current.Release(Key.Enter);
        Assert.NotEqual(tip, ui.tipsText.text);
        Assert.Contains(ui.tipsText.text, tips);
        // After Space the scene stays inactive at 2.9 seconds, where the starting scene's empty
        // name is still active, and becomes active by 3.1 seconds.
        Keyboard.current.Press(Key.Space); EngineLoop.Step(); Keyboard.current.Release(Key.Space);
        EngineLoop.Run(2.9f);
        Assert.Equal("", SceneManager.GetActiveScene().name);
        EngineLoop.Run(0.2f);
        Assert.Equal("Level", SceneManager.GetActiveScene().name);
        // About 1.5 seconds after activation the text animator is hidden and the first image is
        // off.
        EngineLoop.Run(1.5f);
        Assert.False(ui.textAnimator.GetBool("Show"));
        Assert.False(ui.Get<GameObject[]>("images")[0].activeSelf);
        // A one-row table is registered and made the tip source; GetKeys is then called twice in a
        // row, and the assertion expects the first entry of the Tips table to be shown.
        StringTableHost.Set("OneTip", "key,en\ntip_1,x");
        ui.Set("tableReference", (TableReference)"OneTip");
        ui.GetKeys();
        ui.GetKeys();
        Assert.Equal(tips[0], ui.tipsText.text);
        World.NoErrors();
    }

    [Fact]
    public void ChapterSelectionUnlocksSetsInventorySavesAndLoadsTheChapter()
    {
        World.Fresh();
        SavegameTests.Managers();
        // Menu gets build index 0 and Chapter2 index 1.
        Func<string> skip = Loader("Menu", "Chapter2");
        EngineLoop.Step();
        SavegameManager save = SavegameManager.Instance;
        // Each call builds a new continue button, whose visibility is checked one step after it is
        // made.
        GameObject Continue() => World.Make("Continue", g => g.AddComponent<StoryContinueButton>().Set("sceneButton", g.AddComponent<SceneButton>()), typeof(Button));
        // With nothing saved yet, this first continue button hides itself.
        GameObject none = Continue();
        var item = ScriptableObject.CreateInstance<InventoryItemScriptableObject>();
        item.id = 5;
        var old = ScriptableObject.CreateInstance<InventoryItemScriptableObject>();
        old.id = 9;
        var ch1 = ScriptableObject.CreateInstance<StoryChapterInfoScriptableObject>();
        ch1.storyChapter = StoryChapter.Chapter1;
        var ch2 = ScriptableObject.CreateInstance<StoryChapterInfoScriptableObject>();
        ch2.storyChapter = StoryChapter.Chapter2;
        ch2.sceneToLoad = "Chapter2";
        // Four notes, so the details panel must show "4" as the maximum.
        ch2.amountOfNotes = 4;
        ch2.chapterTitle = new LocalizedString("Chapters", "chapter2_title");
        ch2.chapterSubtitle = new LocalizedString("Chapters", "chapter2_subtitle");
        // Item 5 is what chapter 2 requires; item 9 is saved beforehand to show that it is not
        // kept.
        ch2.requiredInventoryItems = new List<InventoryItemScriptableObject> { item };
        ch2.collectibles = new List<GameCollectibleScriptableObject>();
        ch2.figure = ScriptableObject.CreateInstance<GameCollectibleScriptableObject>();
        Button select = null;
        StoryChapterUIButton details = World.Make("Details", g =>
        {
            var b = g.AddComponent<StoryChapterUIButton>().Set("image", g.AddComponent<Image>()).Set("selectButton", select = g.AddComponent<Button>());
            foreach (string f in new[] { "titleText", "subtitleText", "maxCollectibles", "maxNotes", "currentNotes", "currentCollectibles", "currentFigures", "maxFigures" })
                b.Set(f, new GameObject(f).AddComponent<TextMeshProUGUI>());
        }).GetComponent<StoryChapterUIButton>();
        Button Chapter() => World.Make("Chapter2", g => g.AddComponent<LoadStoryChapterButton>().Set("chapterToLoad", ch2).Set("requirementChapter", ch1)
            .Set("storyButton", details).Set("buttonUI", g.AddComponent<Button>())).GetComponent<Button>();
        // Chapter 1 is not completed in the fresh save, so after a step this button is not
        // interactable.
        Button locked = Chapter();
        EngineLoop.Step();
        Assert.False(none.activeSelf);
        Assert.False(locked.interactable);
        // Once chapter 1 is marked completed, a newly built chapter button is interactable.
        save.SetThisChapterCompleted(StoryChapter.Chapter1);
        Button open = Chapter();
        EngineLoop.Step();
        Assert.True(open.interactable);
        save.SaveItemInInventory(old);
        // Clicking the chapter fills the details panel with the localized title and the note
        // count.
        open.Click();
        Assert.Equal(("Chapter 2", "4"), (details.Get<TMP_Text>("titleText").text, details.Get<TMP_Text>("maxNotes").text));
        // Selecting leaves the inventory holding only item 5, saves chapter 2 at scene Chapter2
        // with checkpoint 0, and starts the load that skip completes.
        select.Click();
        StoryProgress progress = save.GetStoryProgress();
        Assert.Equal(new[] { 5 }, progress.inventory);
        Assert.Equal((StoryChapter.Chapter2, "Chapter2", 0), (progress.currentChapter, progress.lastScenePlayed, progress.checkpoint));
        Assert.Equal("Chapter2", skip());
        // Back in the menu with progress saved, a new continue button shows, and clicking it loads
        // the saved scene again.
        SceneManager.LoadScene("Menu");
        GameObject cont = Continue();
        EngineLoop.Step();
        Assert.True(cont.activeSelf);
        cont.GetComponent<Button>().Click();
        Assert.Equal("Chapter2", skip());
        World.NoErrors();
    }

    [Fact]
    public void SavedCheckpointMovesThePlayerAndTheSceneChangerSavesTheNextChapter()
    {
        World.Fresh();
        SavegameTests.Managers();
        Func<string> skip = Loader("Level", "Chapter3");
        EngineLoop.Step();
        SavegameManager save = SavegameManager.Instance;
        // Progress points at chapter 2, scene Level, checkpoint 1, before the scene is loaded.
        save.SaveStoryProgress(StoryChapter.Chapter2, "Level", 1);
        SceneManager.LoadScene("Level");
        var info = ScriptableObject.CreateInstance<StoryChapterInfoScriptableObject>();
        info.storyChapter = StoryChapter.Chapter2;
        int loaded = 0;
        var cps = new List<StoryCheckpoint>();
        GameObject player = null;
        InteractableSceneChanger door = null;
        World.Make("Story", g =>
        {
            player = new GameObject("Player");
            player.AddComponent<WalkingMovement>().enabled = false;
            new GameObject("Aim").AddComponent<AimManager>().enabled = false;
            var saver = World.Events(g.AddComponent<StoryCheckpointSaver>());
            saver.currentStoryChapterInfo = info;
            var spawn = new GameObject("Spawn").transform;
            // Both checkpoints share this spawn, so the position (4, 0, 2) holds whichever one is
            // restored; the loaded counter on checkpoint 1 is what tells them apart.
            spawn.position = new Vector3(4, 0, 2);
            for (int i = 0; i < 2; i++)
            {
                var cp = new GameObject("Checkpoint").AddComponent<StoryCheckpoint>().Set("playerSpawnPoint", spawn);
                cp.checkpointID = i;
                cps.Add(cp);
            }
            cps[1].onCheckpointLoaded.AddListener(() => loaded++);
            saver.Set("checkpoints", cps);
            // The changer marks the chapter completed and moves on to chapter 3 in scene Chapter3,
            // saving through the saver built above.
            var changer = g.AddComponent<StorySceneChanger>().Set("nextChapter", StoryChapter.Chapter3).Set("nextScene", "Chapter3")
                .Set("isChapterCompleted", true).Set("storyCheckPointSaver", saver);
            door = new GameObject("Door").AddComponent<InteractableSceneChanger>().Set("storySceneChanger", changer);
            door.outlineColors = ScriptableObject.CreateInstance<OutlineColorScriptableObject>();
            new GameObject("Dialogue").AddComponent<DialogueSystemController>();
        });
        // A one-line conversation is shown so the test can see whether the scene change resets the
        // displayed-entry record.
        DialogueManager.AddConversation("Talk", ("Jes", "Hi"));
        DialogueManager.StartConversation("Talk");
        // On the first step the saver restores checkpoint 1: the player moves to its spawn and
        // only that checkpoint's loaded event fires, once.
        EngineLoop.Step();
        Assert.Equal(new Vector3(4, 0, 2), player.transform.position);
        Assert.Equal(1, loaded);
        // Enabling checkpoint 0 saves it as the current checkpoint in the same scene.
        cps[0].EnableCheckpoint();
        Assert.Equal(("Level", 0), (save.GetStoryProgress().lastScenePlayed, save.GetStoryProgress().checkpoint));
        Assert.True(DialogueManager.WasDisplayed("Talk", 0));
        // Using the door clears the displayed-entry record, saves chapter 3 with checkpoint 0,
        // marks chapter 2 completed and starts the Chapter3 load.
        door.OnClick();
        Assert.False(DialogueManager.WasDisplayed("Talk", 0));
        StoryProgress progress = save.GetStoryProgress();
        Assert.Equal((StoryChapter.Chapter3, "Chapter3", 0), (progress.currentChapter, progress.lastScenePlayed, progress.checkpoint));
        Assert.True(save.IsThisChapterCompleted(StoryChapter.Chapter2));
        Assert.Equal("Chapter3", skip());
        World.NoErrors();
    }

    [Fact]
    public void ChapterTitleAndDayTypewriterShowTheLocalizedChapterTexts()
    {
        World.Fresh();
        SavegameTests.Managers();
        EngineLoop.Step();
        // The French locale is selected before the objects are built, so every text below is the
        // French entry.
        LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.GetLocale("fr");
        var info = ScriptableObject.CreateInstance<StoryChapterInfoScriptableObject>();
        info.chapterTitle = new LocalizedString("Chapters", "chapter2_title");
        info.chapterSubtitle = new LocalizedString("Chapters", "chapter2_subtitle");
        info.daysGone = new LocalizedString("Chapters", "chapter2_days");
        TextMeshProUGUI title = null, subtitle = null, day = null;
        StoryChapterTitle chapter = null;
        StoryDayTypewriter typewriter = null;
        World.Make("Story", g =>
        {
            g.AddComponent<StoryCheckpointSaver>().Set("checkpoints", new List<StoryCheckpoint>()).currentStoryChapterInfo = info;
            chapter = g.AddComponent<StoryChapterTitle>().Set("title", title = new GameObject("Title").AddComponent<TextMeshProUGUI>())
                .Set("subtitle", subtitle = new GameObject("Subtitle").AddComponent<TextMeshProUGUI>()).Set("audioSource", g.AddComponent<AudioSource>()).Set("textDelay", 1f);
            var d = new GameObject("Day");
            typewriter = d.AddComponent<StoryDayTypewriter>().Set("text", day = d.AddComponent<TextMeshProUGUI>()).Set("typewriterEffect", d.AddComponent<TextMeshProTypewriterEffect>());
        });
        // The title starts inactive so that Show can be seen turning it on.
        title.gameObject.SetActive(false);
        EngineLoop.Step();
        // Both texts are filled on the first step, before Show is called.
        Assert.Equal(("Chapitre 2", "La rue"), (title.text, subtitle.text));
        chapter.Show();
        EngineLoop.Run(1.1f);
        Assert.True(title.gameObject.activeSelf);
        // The day text is set at once but revealed gradually: fewer than its six characters are
        // visible after one step, all of them by 6.3 seconds, and the object turns itself off
        // within a further 0.2 seconds.
        typewriter.Show();
        EngineLoop.Step();
        Assert.Equal("Jour 2", day.text);
        Assert.True(day.maxVisibleCharacters < 6);
        EngineLoop.Run(6.3f);
        Assert.True(day.maxVisibleCharacters >= 6);
        Assert.True(typewriter.gameObject.activeSelf);
        EngineLoop.Run(0.2f);
        Assert.False(typewriter.gameObject.activeSelf);
        World.NoErrors();
    }
}
