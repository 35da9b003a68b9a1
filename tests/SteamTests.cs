/*
 * Covers the Steam-facing code built on SavegameTests.Managers. It tests debug keys on the
 * savegame, achievements kept in both the save and Steam's stats, leaderboard lookup and upload,
 * the paged leaderboard browser, the top-three view, and the name and picture widgets.
 * SteamClientHost seeds users, stats and scores before the managers start. The tests then step or
 * run the engine so the requests and game events finish before the asserts. Wire either attaches a
 * GameEventListener or builds a leaderboard line.
 */
using System.Collections.Generic;
using System.Linq;
using CyvoDex.Steam;
using CyvoDex.Systems;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.Localization.Components;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SteamTests
{
    /// <summary>
    /// The tests expect steamID to equal this value and seed this user's scores and stats with it.
    /// </summary>
    const ulong Me = 76561197960287930UL;
    /// <summary>
    /// Name of the duros leaderboard, also the fourth entry of the board list.
    /// </summary>
    const string Duros = "total_duros_earned";

    // A scene listener that answers a game event, and a leaderboard line under `parent`.
    private static SteamLeaderboardLine Wire(GameEvent e = null, UnityAction a = null, Transform parent = null)
    {
        SteamLeaderboardLine line = null;
        World.Make("Wire", go =>
        {
            // With an event, only the listener is built and the returned line stays null.
            if (e != null)
            {
                var l = go.AddComponent<GameEventListener>();
                l.Event = e;
                l.response.AddListener(a);
                return;
            }
            // Without an event the object becomes a line with a canvas, an avatar and three texts.
            // With a null parent it stays at the root.
            go.transform.SetParent(parent);
            line = go.AddComponent<SteamLeaderboardLine>();
            line.canvas = go.AddComponent<Canvas>();
            line.avatar = go.AddComponent<RawImage>();
            line.rank = go.AddComponent<TextMeshProUGUI>();
            line.userName = go.AddComponent<TextMeshProUGUI>();
            line.value = go.AddComponent<TextMeshProUGUI>();
        });
        return line;
    }

    [Fact]
    public void DebugKeysGiveMoneyOnceAndResetProgress()
    {
        // Debug keys give money once and reset progress.
        World.Fresh();
        var a1 = ScriptableObject.CreateInstance<AchievementInfoScriptableObject>();
        a1.achievementID = "a1";
        // The MainMenu builder makes a checkpoint saver with an empty list and the SavegameDebug
        // object, so loading the scene is what creates the debug object.
        SceneManager.RegisterScene("MainMenu", 1, () =>
        {
            var saver = World.Events(new GameObject("Saver").AddComponent<StoryCheckpointSaver>());
            saver.currentStoryChapterInfo = ScriptableObject.CreateInstance<StoryChapterInfoScriptableObject>();
            saver.Set("checkpoints", new List<StoryCheckpoint>());
            new GameObject("Debug").AddComponent<SavegameDebug>().Set("storyCheckpointSaver", saver);
        });
        SceneManager.LoadScene("MainMenu");
        SavegameTests.Managers(a1);
        // Wired before the first step, so the save loaded by that step is checked against a1.
        Wire(SavegameManager.Instance.onSavegameLoaded, AchievementsManager.Instance.CheckAchievementProgress);
        World.Make("Loader", go => World.Events(go.AddComponent<SceneLoader>()));
        EngineLoop.Step();
        SavegameManager save = SavegameManager.Instance;
        AchievementsManager.Instance.IncrementAchievement("a1");
        var debug = Object.FindObjectOfType<SavegameDebug>();
        // F10 is held for four steps, yet both totals are 120000, so the money is expected to be
        // given once, not per frame. The debug object is expected to be gone afterwards.
        Keyboard.current.Press(Key.F10);
        for (int i = 0; i < 4; i++) EngineLoop.Step();
        Assert.True(debug == null);
        Assert.Equal(120000, save.GetStat("saved_money"));
        Assert.Equal(120000, save.GetStat("total_money_earned"));
        Keyboard.current.Release(Key.F10);
        // F9 is expected to zero the money and a1's progress and to lock a1 again.
        Keyboard.current.Press(Key.F9);
        EngineLoop.Step();
        Assert.Equal(0, save.GetStat("saved_money"));
        Assert.Equal(0, save.GetAchievementProgress("a1").progress);
        Assert.False(AchievementsManager.Instance.IsUnlocked("a1"));
        World.NoErrors();
    }

    [Fact]
    public void AchievementsAreCreatedIncrementedAndUnlockedOnSteam()
    {
        // Achievements created, incremented, unlocked on Steam.
        World.Fresh(true);
        var a = new[] { ScriptableObject.CreateInstance<AchievementInfoScriptableObject>(), ScriptableObject.CreateInstance<AchievementInfoScriptableObject>() };
        a[0].achievementID = "a1";
        // a1 needs three increments; a2 keeps its default amount and is never incremented.
        a[0].amount = 3;
        a[1].achievementID = "a2";
        SavegameTests.Managers(a);
        SavegameManager save = SavegameManager.Instance;
        AchievementsManager achievements = AchievementsManager.Instance;
        int saves = 0;
        Wire(save.onSavegameLoaded, achievements.CheckAchievementProgress);
        Wire(save.onSavegameSaved, () => saves++);
        EngineLoop.Step();
        save.ReadSaveFile();
        // After reading, the save holds one progress entry for each configured achievement, in
        // configuration order.
        Assert.Equal(new[] { "a1", "a2" }, save.GetAchievementProgresses().Select(p => p.achievementID));
        achievements.IncrementAchievement("a1");
        // IncrementAchievement returns the new count: the second call gives 2 of 3, which is still
        // locked.
        Assert.Equal(2, achievements.IncrementAchievement("a1"));
        Assert.False(achievements.IsUnlocked("a1"));
        achievements.IncrementAchievement("a1");
        // The third increment reaches 3. Rereading the file shows the unlock was stored, and
        // Steam's stats report it as well.
        save.ReadSaveFile();
        Assert.True(achievements.IsUnlocked("a1"));
        Assert.True(SteamUserStats.GetAchievement("a1", out bool steam) && steam);
        Assert.False(achievements.IsUnlocked("a2"));
        // Unlocking an achievement that is already unlocked is expected to save nothing, so the
        // saved count stays 0.
        saves = 0;
        achievements.UnlockAchievement("a1");
        Assert.Equal(0, saves);
        World.NoErrors();
    }

    [Fact]
    public void SteamLinkReadsUserFindsBoardsAndUploadsKeepBest()
    {
        // Steam user, four leaderboards, keep-best duros upload.
        World.Fresh(true);
        string[] boards = { "arcade_records_easy", "arcade_records_medium", "arcade_records_hard", Duros };
        // Scores 10 to 13 follow the ArcadeLeaderboards order, so board value i is expected to
        // return 10 + i.
        for (int i = 0; i < 4; i++) SteamClientHost.SetLeaderboardScore(boards[i], Me, 10 + i);
        SteamClientHost.SetStat(Me, "objects_in_basket", 7);
        SavegameTests.Managers();
        SteamScript steam = SteamScript.Instance;
        // Once the boards are found, this listener asks for the duros board for friends. After
        // three steps the data holds only Me's seeded 13.
        Wire(steam.onLeaderboardsLoaded, () => steam.GetLeaderboard(ArcadeLeaderboards.DUROS, ArcadeLeaderboardsVisibilty.FRIENDS, 0));
        for (int i = 0; i < 3; i++) EngineLoop.Step();
        Assert.Equal((13, 7), (steam.leaderboardsData.Single().value, steam.objectsInBasket));
        Assert.Equal("Tester", steam.steamUserName);
        Assert.Equal(Me, steam.steamID);
        Assert.Equal(64, steam.steamProfilePicture.width);
        for (int i = 0; i < 4; i++)
        {
            steam.GetLeaderboard((ArcadeLeaderboards)i, ArcadeLeaderboardsVisibilty.FRIENDS, 0);
            EngineLoop.Step();
            Assert.Equal(10 + i, steam.leaderboardsData.Single().value);
        }
        // Uploads keep the best score. 300 replaces the seeded 13, but once 1000 is on the board,
        // another 300 leaves it at 1000.
        SavegameManager.Instance.IncreaseDuros(300, false);
        Assert.Equal(300, SteamClientHost.GetLeaderboardScore(Duros, Me));
        SteamClientHost.SetLeaderboardScore(Duros, Me, 1000);
        SavegameManager.Instance.IncreaseDuros(300, false);
        Assert.Equal(1000, SteamClientHost.GetLeaderboardScore(Duros, Me));
        World.NoErrors();
    }

    [Fact]
    public void ArcadeStatsPagesRowsAndColoursMine()
    {
        // Leaderboard browser rows, own colour, paging.
        World.Fresh(true);
        // Users 1 to 11 score 1100 down to 100 in steps of 100. The flag set for users 1 and 2 is
        // what puts them in the friends view below.
        for (ulong u = 1; u <= 11; u++)
        {
            SteamClientHost.AddUser(u, "U" + u, u <= 2);
            SteamClientHost.SetLeaderboardScore(Duros, u, 1200 - 100 * (int)u);
        }
        // At 950, Me ranks third: U1 has 1100, U2 1000, Me 950 and U3 900.
        SteamClientHost.SetLeaderboardScore(Duros, Me, 950);
        SavegameTests.Managers();
        EngineLoop.Step();
        Transform panel = new GameObject("Panel").transform;
        // The prefab line has no parent, so it stays outside the panel and is not counted among
        // the rows.
        SteamLeaderboardLine prefab = Wire();
        SteamArcadeStats stats = null;
        World.Make("Stats", go =>
        {
            stats = go.AddComponent<SteamArcadeStats>();
            stats.panelParent = panel;
            stats.steamLeaderboardLine = prefab.gameObject;
            stats.meColor = Color.red;
            stats.spinAnimator = new GameObject("Spin");
            stats.visibility = go.AddComponent<TextMeshProUGUI>();
            stats.leaderboard = go.AddComponent<TextMeshProUGUI>();
        });
        // The browser gets its data through onLeaderboardsRequest, so this listener must exist
        // before ShowDuros.
        Wire(SteamScript.Instance.onLeaderboardsRequest, stats.OnDataReceived);
        SteamLeaderboardLine[] Rows() => panel.GetComponentsInChildren<SteamLeaderboardLine>();
        stats.ShowDuros();
        // A page is expected to hold five rows, ranked 1 to 5.
        EngineLoop.Run(0.5f);
        Assert.Equal(new[] { "1", "2", "3", "4", "5" }, Rows().Select(l => l.rank.text));
        Assert.Equal(new[] { "U2", "Tester" }, Rows().Skip(1).Take(2).Select(l => l.userName.text));
        Assert.Equal("950", Rows()[2].value.text);
        // Only Me's row is expected in meColor; U2's name just above it keeps another colour.
        Assert.Equal(Color.red, Rows()[2].value.color);
        Assert.NotEqual(Color.red, Rows()[1].userName.color);
        stats.NextPage();
        EngineLoop.Step();
        Assert.Equal(new[] { "6", "7", "8", "9", "10" }, Rows().Select(l => l.rank.text));
        stats.PreviousPage();
        EngineLoop.Step();
        Assert.Equal("1", Rows()[0].rank.text);
        stats.ShowFriends();
        EngineLoop.Run(0.5f);
        Assert.Equal(new[] { "U1", "U2", "Tester" }, Rows().Select(l => l.userName.text));
        SteamScript.Instance.GetLeaderboard(ArcadeLeaderboards.DUROS, ArcadeLeaderboardsVisibilty.GLOBAL, 0);
        EngineLoop.Step();
        // A global request from 0 is expected to return ranks 1 to 5, the same as the first page.
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, SteamScript.Instance.leaderboardsData.Select(d => d.rank));
        World.NoErrors();
    }

    [Fact]
    public void TopLeaderboardFillsTheTopThree()
    {
        // Top three frames.
        World.Fresh(true);
        // Users 1 to 4 score 100 to 400, so the top three are U4, U3 and U2.
        for (ulong u = 1; u <= 4; u++)
        {
            SteamClientHost.AddUser(u, "U" + u);
            SteamClientHost.SetLeaderboardScore(Duros, u, 100 * (int)u);
        }
        SavegameTests.Managers();
        EngineLoop.Step();
        Transform top = new GameObject("Top").transform;
        // Three hidden lines under top are the frames. The board is expected to fill them in rank
        // order and enable every canvas once the data arrives.
        for (int i = 0; i < 3; i++) Wire(parent: top).canvas.enabled = false;
        var board = top.gameObject.AddComponent<SteamTopLeaderboard>();
        board.canvas = top.gameObject.AddComponent<Canvas>();
        board.canvas.enabled = false;
        board.leaderboardToShow = ArcadeLeaderboards.DUROS;
        // The test makes no request of its own, so the board must fetch the data itself within
        // these two seconds.
        EngineLoop.Run(2f);
        var frames = top.GetComponentsInChildren<SteamLeaderboardLine>();
        Assert.True(board.canvas.enabled && frames.All(f => f.canvas.enabled));
        Assert.Equal(new[] { "#1", "#2", "#3" }, frames.Select(f => f.rank.text));
        Assert.Equal(new[] { "U4", "U3", "U2" }, frames.Select(f => f.userName.text));
        Assert.Equal(new[] { "400", "300", "200" }, frames.Select(f => f.value.text));
        // The first frame's avatar is expected at 184 pixels wide, unlike the 64-pixel profile
        // picture checked elsewhere.
        Assert.Equal(184, frames[0].avatar.texture.width);
        World.NoErrors();
    }

    [Fact]
    public void SteamNameAndPictureOrPlaceholder()
    {
        // Steam name and picture, placeholder without Steam.
        foreach (bool running in new[] { true, false })
        {
            World.Fresh(running);
            SavegameTests.Managers();
            EngineLoop.Step();
            var placeholder = new Texture2D(1, 1);
            TextMeshProUGUI text = null;
            LocalizeStringEvent localize = null;
            RawImage picture = null;
            World.Make("Name", go =>
            {
                text = go.AddComponent<TextMeshProUGUI>();
                localize = go.AddComponent<LocalizeStringEvent>();
                // The localized string starts disabled. Without Steam it is expected to be enabled
                // and the text left empty, while with Steam the name is written directly.
                localize.enabled = false;
                go.AddComponent<SteamName>();
            });
            World.Make("Picture", go =>
            {
                picture = go.AddComponent<RawImage>();
                // The preset texture is the placeholder: without Steam it must stay, and with
                // Steam it is replaced by SteamScript's profile picture.
                picture.texture = placeholder;
                go.AddComponent<SteamProfilePicture>();
            });
            EngineLoop.Step();
            Assert.Equal(running ? "Tester" : "", text.text);
            Assert.Equal(!running, localize.enabled);
            Assert.Same(running ? SteamScript.Instance.steamProfilePicture : placeholder, picture.texture);
            World.NoErrors();
        }
    }
}
