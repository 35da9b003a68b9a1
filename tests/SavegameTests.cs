/*
 * Checks the savegame round trip. Managers builds the Savegame, Achievements and Steam objects as
 * the first scene holds them, and one engine step is expected to load the save. The first test
 * changes money, a collectible, the inventory and per-chapter duros, saves everything, then resets
 * the engine and reads them back from the same folder. The second test runs with Steam and expects
 * a per-user file and an achievement unlocked by spending. SteamTests reuses Managers.
 */
using System.IO;
using CyvoDex.Collectibles;
using CyvoDex.Steam;
using CyvoDex.Systems;
using UnityEngine;
using Xunit;

public class SavegameTests
{
    // The persistent managers as the first scene holds them.
    internal static void Managers(params AchievementInfoScriptableObject[] achievements)
    {
        World.Make("Savegame", go => World.Events(go.AddComponent<SavegameManager>()));
        World.Make("Achievements", go => go.AddComponent<AchievementsManager>().Set("achievements", achievements));
        World.Make("Steam", go => World.Events(go.AddComponent<SteamScript>()), typeof(SteamManager));
    }

    [Fact]
    public void SavegameIsWrittenEncryptedAndReadBack()
    {
        World.Fresh();
        Managers();
        EngineLoop.Step();
        SavegameManager save = SavegameManager.Instance;
        Assert.True(save.isSavegameLoaded);
        // Earning 300 and then paying 100 gives the 200 saved_money and 300 total_money_earned
        // checked after reload. Paying lowers the balance but leaves the earned total as it was.
        save.IncreaseDuros(300, false);
        save.PayAmount(100);
        var coin = ScriptableObject.CreateInstance<GameCollectibleScriptableObject>();
        coin.id = 7;
        var item = ScriptableObject.CreateInstance<InventoryItemScriptableObject>();
        item.id = 3;
        save.CollectCollectible(coin);
        save.SaveItemInInventory(item);
        save.SetDurosEarned(StoryChapter.Chapter3, 40);
        save.SaveProgress(SaveMode.EVERYTHING);

        string file = Path.Combine(World.Data, "savegame.dat");
        // The stat key must not appear as plain text in the file, which is how the test confirms
        // the contents are not stored readably.
        Assert.DoesNotContain("saved_money", File.ReadAllText(file));
        // Reset clears the engine state, so the persistent data path is set back to the same
        // folder before the managers are rebuilt and read the file just written.
        EngineLoop.Reset();
        Application.SetPersistentDataPath(World.Data);
        Managers();
        EngineLoop.Step();
        save = SavegameManager.Instance;
        Assert.Equal(200, save.GetStat("saved_money"));
        Assert.Equal(300, save.GetStat("total_money_earned"));
        Assert.True(save.IsThisCollectibleCollected(coin));
        Assert.Equal(new[] { 3 }, save.GetStoryProgress().inventory);
        // Chapter1 was never set, so it is expected to read back as 0 beside Chapter3's 40.
        Assert.Equal((0, 40), (save.GetDurosEarned(StoryChapter.Chapter1), save.GetDurosEarned(StoryChapter.Chapter3)));
        World.NoErrors();
    }

    [Fact]
    public void SteamSavegameIsPerUserAndSpendingUnlocksAchievement37()
    {
        // With Steam the file is savegame-<steam id>.dat; spending 100000 unlocks achievement37.
        World.Fresh(true);
        var a37 = ScriptableObject.CreateInstance<AchievementInfoScriptableObject>();
        a37.achievementID = "achievement37";
        World.Make("Savegame", go => World.Events(go.AddComponent<SavegameManager>()));
        World.Make("Steam", go => World.Events(go.AddComponent<SteamScript>()), typeof(SteamManager));
        EngineLoop.Step();
        // Achievements is added only after the first step, and the unlock is still expected when
        // the spending reaches the threshold.
        World.Make("Achievements", go => go.AddComponent<AchievementsManager>().Set("achievements", new[] { a37 }));
        SavegameManager save = SavegameManager.Instance;
        save.IncreaseDuros(100000, false);
        // Paying 99999 of the 100000 leaves achievement37 locked. The last 1 brings the amount
        // spent to exactly 100000 and must unlock it, so the threshold is inclusive.
        save.PayAmount(99999);
        Assert.False(AchievementsManager.Instance.IsUnlocked("achievement37"));
        save.PayAmount(1);
        Assert.True(AchievementsManager.Instance.IsUnlocked("achievement37"));
        Assert.True(File.Exists(Path.Combine(World.Data, "savegame-76561197960287930.dat")));
        Assert.False(File.Exists(Path.Combine(World.Data, "savegame.dat")));
        // Rereading the file must keep both the earned total and the unlock, so both were already
        // written out.
        save.ReadSaveFile();
        Assert.Equal(100000, save.GetStat("total_money_earned"));
        Assert.True(AchievementsManager.Instance.IsUnlocked("achievement37"));
        World.NoErrors();
    }
}
