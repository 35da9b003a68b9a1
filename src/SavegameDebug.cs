/*
 * Debug inputs for wiping the save data or adding money. Input System callbacks store whether each
 * button is held. Update then runs the chosen action once per press and reloads the main menu.
 */
using CyvoDex.Systems;
using UnityEngine;
using UnityEngine.InputSystem;

public class SavegameDebug : MonoBehaviour
{
    [SerializeField] private StoryCheckpointSaver storyCheckpointSaver;

    private PlayerControls playerControls;
    bool userResetSavegame = false;
    bool userGiveMoney = false;

    bool doingAction = false;

    private void Awake()
    {
        playerControls = new PlayerControls();

        // performed stores the pressed state and canceled clears it, so these flags mirror whether
        // each button is held.
        playerControls.UI.DebugResetSavegame.performed += ctx => userResetSavegame = ctx.ReadValueAsButton();
        playerControls.UI.DebugResetSavegame.canceled += ctx => userResetSavegame = false;

        playerControls.UI.DebugGiveMoney.performed += ctx => userGiveMoney = ctx.ReadValueAsButton();
        playerControls.UI.DebugGiveMoney.canceled += ctx => userGiveMoney = false;
    }

    void OnEnable()
    {
        playerControls.Enable();
    }

    void OnDisable()
    {
        playerControls?.Disable();
    }

    void Update()
    {
        // doingAction latches once an action runs, so holding a button does not repeat the reset
        // or the money gift on later frames.
        if (!doingAction && userResetSavegame)
        {
            doingAction = true;

            // Arcade progress, achievements and the story checkpoint are reset first. ReadSaveFile
            // then loads the result before the menu scene opens.
            ResetArcade();
            ResetSteamAchievements();
            ResetStoryMode();
            SavegameManager.Instance.ReadSaveFile();


            SceneLoader.Instance.LoadScene("MainMenu");
        }

        if(!doingAction && userGiveMoney)
        {
            doingAction = true;
            GiveMeMoney();
        }

        // The latch clears only when both buttons are released, and only then can another action
        // run.
        if(!userGiveMoney && !userResetSavegame)
        {
            doingAction = false;
        }
    }

    private void ResetStoryMode()
    {
        storyCheckpointSaver.SaveCheckpointAndChapter(StoryChapter.Chapter2, "Chapter2.1", true);
    }

    private static void ResetArcade()
    {
        SavegameManager.Instance.ResetArcadeProgress();
    }

    private static void ResetSteamAchievements()
    {
        SavegameManager.Instance.ResetAchievements();
        CyvoDex.Steam.SteamScript.Instance.ResetSteamAchievements();
    }

    private static void GiveMeMoney()
    {
        // Both the spendable money and the lifetime earnings stat get the same 120000, so the two
        // stay consistent.
        SavegameManager.Instance.IncrementStat("saved_money", 120000, true);
        SavegameManager.Instance.IncrementStat("total_money_earned", 120000, true);
        SceneLoader.Instance.LoadScene("MainMenu");
    }

    /// <summary>
    /// Because it is static, this cannot reach storyCheckpointSaver, so story progress is left as
    /// it is. It also reloads the main menu through GiveMeMoney.
    /// </summary>
    public static void ResetEverythingAndGiveMeMoney()
    {
        ResetArcade();
        ResetSteamAchievements();
        GiveMeMoney();
    }
}
