/*
 * Loads the savegame from disk into runtimeSavegame and serves all game progress from that
 * in-memory copy: stats and money, collectibles, completed chapters, achievement progress and the
 * best earnings for each chapter. ReadSavegame picks the per-account file, then the shared file,
 * and returns decrypted JSON that JsonUtility turns into a Savegame. Setters change
 * runtimeSavegame, and many of them then call SaveProgress, which serializes and encrypts the
 * data, writes it to disk and raises onSavegameSaved. Stat changes are also sent to SteamScript as
 * soon as they happen.
 */
using CyvoDex.Collectibles;
using CyvoDex.Steam;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CyvoDex.Systems
{
    /// <summary>
    /// Persistent singleton that holds the loaded savegame in memory. Inventory changes stay in a
    /// separate copy until a full save.
    /// </summary>
    public class SavegameManager : MonoBehaviour
    {
        /// <summary>
        /// Stays null until ReadSaveFile or one of the reset methods assigns it, and almost every
        /// member reads it.
        /// </summary>
        private Savegame runtimeSavegame;
        public static SavegameManager Instance;
        [SerializeField] private AchievementsManager achievementsManager;
        /// <summary>
        /// Holds the item ids of the working inventory; each load or reset replaces it with a new
        /// copy.
        /// </summary>
        private List<int> runtimeInventory = new List<int>();
        private SavingUI savingUI;

        /// <summary>
        /// Set to true only in ReadSaveFile; the reset methods leave it as it is.
        /// </summary>
        public bool isSavegameLoaded = false;

        /// <summary>
        /// Subscribers receive null as the EventArgs argument.
        /// </summary>
        public event EventHandler<EventArgs> savegameLoaded;

        //Assets
        public GameEvent onSavegameLoaded;
        public GameEvent onSavegameSaved;
        public GameEvent onMoneyChange;

        /// <summary>
        /// Only keeps the singleton alive across scenes; nothing is loaded until ReadSaveFile is
        /// called.
        /// </summary>
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }
        }

        #region Savegame
        /// <summary>
        /// Must run before any other member is used, since they all read runtimeSavegame. It raises
        /// both loaded notifications.
        /// </summary>
        public void ReadSaveFile()
        {
            runtimeSavegame = JsonUtility.FromJson<Savegame>(ReadSavegame());
            // The inventory is copied, so collecting or removing items leaves the saved inventory
            // unchanged until SaveMode.EVERYTHING.
            runtimeInventory = CloneList(runtimeSavegame.storyProgress.inventory);
            isSavegameLoaded = true;
            // The null-conditional call skips the event when it has no subscribers.
            savegameLoaded?.Invoke(this, null);
            onSavegameLoaded.Raise();
        }

        /// <summary>
        /// Both money stats rise by the same amount; only saved_money is later reduced by spending.
        /// </summary>
        public void IncreaseDuros(int duros, bool saveProgress)
        {
            // With saveProgress true, each of these calls writes the file, so one increase saves
            // twice.
            this.IncrementStat("saved_money", duros, saveProgress);
            this.IncrementStat("total_money_earned", duros, saveProgress);
            onMoneyChange.Raise();
            // Sends the total after both stats have been increased, read back with GetStat.
            SteamScript.Instance.UploadTotalDuros(this.GetStat("total_money_earned"));
        }

        public List<AchievementProgress> GetAchievementProgresses()
        {
            // Returns the list that runtimeSavegame holds, so a caller's edits take effect and are
            // written at the next save.
            return runtimeSavegame.achievementProgresses;
        }

        public StoryProgress GetStoryProgress()
        {
            return runtimeSavegame.storyProgress;
        }

        /// <summary>
        /// Clears only the working copy; the saved inventory changes only at the next EVERYTHING
        /// save.
        /// </summary>
        public void ClearInventory()
        {
            runtimeInventory.Clear();
        }

        public bool IsItemInInventory(InventoryItemScriptableObject inventoryItem)
        {
            return runtimeInventory.Contains(inventoryItem.id);
        }

        public void SaveItemInInventory(InventoryItemScriptableObject inventoryItem)
        {
            if (runtimeInventory.Contains(inventoryItem.id))
            {
                // A duplicate is logged and ignored, so this method adds each id at most once.
                Debug.LogError("Item already collected " + inventoryItem.id);
                return;
            }
            runtimeInventory.Add(inventoryItem.id);
        }

        public void RemoveItemFromInventory(InventoryItemScriptableObject inventoryItem)
        {
            if (!runtimeInventory.Contains(inventoryItem.id))
            {
                Debug.LogError("Item was not in inventory " + inventoryItem.id);
                return;
            }
            runtimeInventory.Remove(inventoryItem.id);
        }

        public bool IsThisCollectibleCollected(GameCollectibleScriptableObject collectible)
        {
            // Collectibles go straight into runtimeSavegame, so unlike inventory items any save
            // mode persists them; CollectCollectible itself does not save.
            return runtimeSavegame.storyProgress.collectibles.Contains(collectible.id);
        }

        public void CollectCollectible(GameCollectibleScriptableObject collectible)
        {
            if (runtimeSavegame.storyProgress.collectibles.Contains(collectible.id))
            {
                Debug.LogError("Collectible already collected " + collectible.id);
                return;
            }
            runtimeSavegame.storyProgress.collectibles.Add(collectible.id);
        }

        public void PayAmount(int amount)
        {
            // Uses the default saveProgress of true, so every payment writes the file.
            this.IncrementStat("saved_money", -amount);
            onMoneyChange.Raise();
            // The achievement unlocks once the amount spent, total earned minus saved, reaches
            // 100000.
            if (GetStat("total_money_earned") - GetStat("saved_money") >= 100000)
            {
                // For example, 150000 earned and 40000 saved means 110000 spent, which unlocks it.
                AchievementsManager.Instance.UnlockAchievement("achievement37");
            }
        }

        /// <summary>
        /// The EVERYTHING save also commits the runtime inventory along with the chapter, scene and
        /// checkpoint.
        /// </summary>
        public void SaveStoryProgress(StoryChapter storyChapter, string sceneName, int checkpoint)
        {
            runtimeSavegame.storyProgress.currentChapter = storyChapter;
            runtimeSavegame.storyProgress.lastScenePlayed = sceneName;
            runtimeSavegame.storyProgress.checkpoint = checkpoint;
            this.SaveProgress(SaveMode.EVERYTHING);
        }

        private Stats CreateStat(string statId)
        {
            return new Stats
            {
                statID = statId,
                value = 0
            };
        }

        /// <summary>
        /// Returns the first matching entry; a missing stat gives 0 and no entry is created.
        /// </summary>
        public int GetStat(string statId)
        {
            foreach (var statistic in runtimeSavegame.stats)
            {
                if (statistic.statID.Equals(statId))
                {
                    return statistic.value;
                }
            }
            return 0;
        }

        /// <summary>
        /// A missing stat is created at 0 before the amount is added. The value is uploaded to the
        /// store even when saveProgress is false.
        /// </summary>
        public void IncrementStat(string statId, int amount = 1, bool saveProgress = true)
        {
            // The loop does not break, so if two entries share an ID the last one is updated.
            Stats stat = new Stats();
            foreach (var statistic in this.runtimeSavegame.stats)
            {
                if (statistic.statID.Equals(statId))
                {
                    stat = statistic;
                }
            }
            // A new Stats has a null ID, which shows that no existing entry matched.
            if (stat.statID == null)
            {
                stat = this.CreateStat(statId);
                this.runtimeSavegame.stats.Add(stat);
            }

            // stat is the list entry itself, so this changes it in place; for example, saved_money
            // 50 with amount -20 becomes 30.
            stat.value += amount;
            if (saveProgress)
            {
                this.SaveProgress();
            }

            //Upload the stat to Steam
            SteamScript.Instance.SetStats(statId, stat.value);
        }

        public AchievementProgress GetAchievementProgress(string achievementID)
        {
            foreach (var achievementProgress in runtimeSavegame.achievementProgresses)
            {
                if (achievementProgress.achievementID.Equals(achievementID))
                {
                    return achievementProgress;
                }
            }
            // Returns null when no entry has the ID, so callers must check for it.
            return null;
        }

        public void SetAchievementProgress(AchievementProgress newProgress)
        {
            // Replaces every entry with the same ID; if none matches, nothing is added but the
            // save still runs.
            for (int i = 0; i < runtimeSavegame.achievementProgresses.Count; i++)
            {
                if (runtimeSavegame.achievementProgresses[i].achievementID.Equals(newProgress.achievementID))
                {
                    runtimeSavegame.achievementProgresses[i] = newProgress;
                }
            }
            SaveProgress(SaveMode.LIGHT);
        }

        public void SetAchievementProgresses(List<AchievementProgress> progresses)
        {
            // The caller's list becomes the live list; no copy is made.
            this.runtimeSavegame.achievementProgresses = progresses;
            SaveProgress(SaveMode.LIGHT);
        }

        /// <summary>
        /// Nothing is saved here; the chapter is written with the next SaveProgress call.
        /// </summary>
        public void SetThisChapterCompleted(StoryChapter chapter)
        {
            if (!this.runtimeSavegame.storyProgress.chaptersCompleted.Contains(chapter))
            {
                this.runtimeSavegame.storyProgress.chaptersCompleted.Add(chapter);
            }
        }

        public bool IsThisChapterCompleted(StoryChapter chapter)
        {
            return this.runtimeSavegame.storyProgress.chaptersCompleted.Contains(chapter);
        }

        public void AddAchievementProgress(AchievementProgress achievement)
        {
            // No check for an existing entry with the same ID is made before adding.
            runtimeSavegame.achievementProgresses.Add(achievement);
            SaveProgress(SaveMode.LIGHT);
        }

        /// <summary>
        /// Returns only the gain over this chapter's recorded best, never below 0. For example, a
        /// best of 300 and a new score of 500 gives 200.
        /// </summary>
        public int GetAmountOfDurosToEarn(StoryChapter storyChapter, int durosEarned)
        {
            // Chapter value 1 maps to index 0.
            int index = (int)storyChapter - 1;
            if (this.runtimeSavegame.storyProgress.durosEarned.Count > index)
            {
                int currentScore = durosEarned - this.runtimeSavegame.storyProgress.durosEarned[index];
                // The upper bound is the value itself, so positive gains pass unchanged and only
                // negatives become 0.
                currentScore = Mathf.Clamp(currentScore, 0, currentScore);
                return currentScore;
            }
            else
            {
                // No record for this chapter yet, so the whole amount counts as new.
                return durosEarned;
            }
        }

        public int GetDurosEarned(StoryChapter storyChapter)
        {
            int index = (int)storyChapter - 1;
            if (this.runtimeSavegame.storyProgress.durosEarned.Count > index)
            {
                return this.runtimeSavegame.storyProgress.durosEarned[index];
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Insert needs index ≤ Count, so the chapters missing before it are recorded as 0 first.
        /// </summary>
        public void SetDurosEarned(StoryChapter storyChapter, int durosEarned)
        {
            int index = (int)storyChapter - 1;
            if (this.runtimeSavegame.storyProgress.durosEarned.Count > index)
            {
                this.runtimeSavegame.storyProgress.durosEarned[index] = durosEarned;
            }
            else
            {
                // For example, with Count 1 and chapter 4 (index 3), two zeros are added and the
                // value is inserted at 3, giving [x, 0, 0, value].
                while (this.runtimeSavegame.storyProgress.durosEarned.Count < index)
                {
                    this.runtimeSavegame.storyProgress.durosEarned.Add(0);
                }
                this.runtimeSavegame.storyProgress.durosEarned.Insert(index, durosEarned);
            }
        }

        /// <summary>
        /// ContextMenu lets this be run from the component's menu in the Unity Inspector.
        /// </summary>
        [ContextMenu("Reset Achievements Progress")]
        private void DebugResetAchievements()
        {
            this.ResetAchievements();
        }

        [ContextMenu("Reset Arcade progress")]
        private void DebugResetArcadeProgress()
        {
            this.ResetArcadeProgress();
        }

        /// <summary>
        /// Reloads from disk first, so any unsaved runtime changes such as inventory are discarded.
        /// </summary>
        public void ResetAchievements()
        {
            this.runtimeSavegame = JsonUtility.FromJson<Savegame>(ReadSavegame());
            runtimeInventory = CloneList(runtimeSavegame.storyProgress.inventory);

            foreach (var achievementProgress in this.runtimeSavegame.achievementProgresses)
            {
                // Keeps every achievement entry and only clears its progress and unlocked flag.
                achievementProgress.progress = 0;
                achievementProgress.unlocked = false;
            }

            foreach (var stat in this.runtimeSavegame.stats)
            {
                stat.value = 0;
            }

            // A LIGHT save leaves the stored inventory as it was read back from disk.
            this.SaveProgress(SaveMode.LIGHT);
        }

        public void ResetArcadeProgress()
        {
            runtimeSavegame = JsonUtility.FromJson<Savegame>(ReadSavegame());
            runtimeSavegame.ResetSavegame();
            // The inventory is copied after the reset, so the working copy matches the reset data.
            runtimeInventory = CloneList(runtimeSavegame.storyProgress.inventory);

            SaveProgress(SaveMode.LIGHT);
        }

        /// <summary>
        /// Prefers the per-account file, then the shared file, and finally falls back to a fresh
        /// encrypted savegame so that the decrypt path is the same in every case.
        /// </summary>
        private static string ReadSavegame()
        {
            // The account ID is part of the file name, so each account on the machine has its own
            // save.
            string path = Application.persistentDataPath + "/savegame-" + SteamScript.Instance.steamID.ToString() + ".dat";
            string savegame = "";

            if (System.IO.File.Exists(path))
            {
                savegame = ReadFile(path);
            }
            else
            {
                path = Application.persistentDataPath + "/savegame.dat";
                if (System.IO.File.Exists(path))
                {
                    savegame = ReadFile(path);
                }
                else
                {
                    savegame = StringUtil.Crypt(JsonUtility.ToJson(new Savegame()));
                }
            }

            return StringUtil.Decrypt(savegame);
        }

        /// <summary>
        /// Copies the values into a new list, so later changes to either list do not affect the
        /// other.
        /// </summary>
        private List<int> CloneList(List<int> listToclone)
        {
            List<int> ret = new List<int>();
            foreach (var an_int in listToclone)
            {
                ret.Add(an_int);
            }
            return ret;
        }

        private static string ReadFile(string path)
        {
            // Reads the whole file as one string, which holds the encrypted savegame.
            System.IO.StreamReader file = new System.IO.StreamReader(path);
            var res = file.ReadToEnd();
            file.Close();
            return res;
        }

        /// <summary>
        /// Only EVERYTHING copies the runtime inventory into the save, so LIGHT saves keep the
        /// inventory from the last checkpoint.
        /// </summary>
        public void SaveProgress(SaveMode saveMode = SaveMode.LIGHT)
        {
            if (saveMode == SaveMode.EVERYTHING)
            {
                // Copied, so inventory edits made after this save do not reach the saved list
                // until the next EVERYTHING save.
                runtimeSavegame.storyProgress.inventory = CloneList(runtimeInventory);
            }
            string dataString = JsonUtility.ToJson(runtimeSavegame);
            string path = Application.persistentDataPath + "/savegame.dat";
            // When the store ID is 0 the shared file is written; reading still tries the
            // ID-specific path first.
            if (SteamScript.Instance.steamID != 0)
            {
                path = Application.persistentDataPath + "/savegame-" + SteamScript.Instance.steamID.ToString() + ".dat";
            }
            // Passing false overwrites the file instead of appending to it.
            System.IO.StreamWriter file = new System.IO.StreamWriter(path, false);
            file.WriteLine(StringUtil.Crypt(dataString));
            file.Close();
            // Raised only after the file has been written and closed.
            onSavegameSaved.Raise();
        }
        #endregion
    }
}
