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
        save.IncreaseDuros(300, false);
        save.PayAmount(100);
        var coin = ScriptableObject.CreateInstance<GameCollectibleScriptableObject>();
        coin.id = 7;
        var item = ScriptableObject.CreateInstance<InventoryItemScriptableObject>();
        item.id = 3;
        save.CollectCollectible(coin);
        save.SaveItemInInventory(item);
        save.SaveProgress(SaveMode.EVERYTHING);

        string file = Path.Combine(World.Data, "savegame.dat");
        Assert.DoesNotContain("saved_money", File.ReadAllText(file));
        EngineLoop.Reset();
        Application.SetPersistentDataPath(World.Data);
        Managers();
        EngineLoop.Step();
        save = SavegameManager.Instance;
        Assert.Equal(200, save.GetStat("saved_money"));
        Assert.Equal(300, save.GetStat("total_money_earned"));
        Assert.True(save.IsThisCollectibleCollected(coin));
        Assert.Equal(new[] { 3 }, save.GetStoryProgress().inventory);
        World.NoErrors();
    }
}
