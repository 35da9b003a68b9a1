/*
 * Tracks achievement unlocks and counters, keeping their state in the savegame and matching it to
 * the achievement assets by ID. A single persistent instance adds a zero-progress savegame entry
 * for any asset that has none, in Awake when a savegame is already loaded or whenever
 * CheckAchievementProgress is called. UnlockAchievement sets the flag directly, while
 * IncrementAchievement raises a counter and unlocks once it reaches the asset's amount; both paths
 * start OnAchievementUnlocked, which reports the unlock to Steam.
 */
using CyvoDex.Steam;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace CyvoDex.Systems
{
    public class AchievementsManager : MonoBehaviour
    {
        public static AchievementsManager Instance;

        [SerializeField] private AchievementInfoScriptableObject[] achievements;
        
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);

                if (SavegameManager.Instance.isSavegameLoaded)
                    CheckAchievementProgress();
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }
        }

        #region Editor
        /// <summary>
        /// Unity calls Reset in the editor when the component is added or reset; it fills the list
        /// with every achievement asset under the Achievements path of a Resources folder.
        /// </summary>
        private void Reset()
        {
            achievements = Resources.LoadAll<AchievementInfoScriptableObject>("Achievements/");
        }
        #endregion

        /// <summary>
        /// Scans every saved entry; an unknown ID or a locked entry gives false, and any unlocked
        /// entry with the ID gives true.
        /// </summary>
        public bool IsUnlocked(string achievementID)
        {
            foreach (var achievement in SavegameManager.Instance.GetAchievementProgresses())
            {
                if (achievement.achievementID.Equals(achievementID))
                {
                    if (achievement.unlocked)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Acts only on the first saved entry that matches and is still locked, so repeat calls for
        /// an unlocked achievement do nothing. The unlock is saved before the asset lookup, so an
        /// ID with no asset is still stored as unlocked but starts no notification.
        /// </summary>
        public void UnlockAchievement(string achievementID)
        {
            foreach (var achievement in SavegameManager.Instance.GetAchievementProgresses())
            {
                if (achievement.achievementID.Equals(achievementID) && !achievement.unlocked)
                {
                    achievement.unlocked = true;
                    SavegameManager.Instance.SaveProgress(SaveMode.LIGHT);
                    foreach (var scriptableAchievement in achievements)
                    {
                        if (scriptableAchievement.achievementID.Equals(achievementID))
                        {
                            StartCoroutine(OnAchievementUnlocked(scriptableAchievement));
                            return;
                        }
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Raises the first matching entry's counter and returns the new value, or 0 when no entry
        /// has the ID. The counter keeps rising after an unlock: with amount 3, the third call
        /// unlocks and returns 3, and a fourth returns 4 without unlocking again. The list is
        /// handed back to the savegame, but no SaveProgress call is made here.
        /// </summary>
        public int IncrementAchievement(string achievementID)
        {
            List<AchievementProgress> progresses = SavegameManager.Instance.GetAchievementProgresses();
            int res = 0;
            foreach (var achievement in progresses)
            {
                if (achievement.achievementID.Equals(achievementID))
                {
                    achievement.progress++;
                    CheckIfUnlocked(achievement);
                    res = achievement.progress;
                    break;
                }
            }
            SavegameManager.Instance.SetAchievementProgresses(progresses);
            return res;
        }

        /// <summary>
        /// Only adds entries and never removes them, so saved entries whose ID has no asset stay in
        /// place. New entries start locked with progress 0.
        /// </summary>
        public void CheckAchievementProgress()
        {
            foreach (var achievement in achievements)
            {
                bool found = false;
                foreach (var savegameAchievement in SavegameManager.Instance.GetAchievementProgresses())
                {
                    if (savegameAchievement.achievementID.Equals(achievement.achievementID))
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    AchievementProgress achievementProgress = new()
                    {
                        achievementID = achievement.achievementID
                    };
                    SavegameManager.Instance.AddAchievementProgress(achievementProgress);
                    Debug.Log("Created new achievement progress " + achievement.achievementID);
                }
            }
        }

        /// <summary>
        /// Finds the asset with the same ID and unlocks once progress reaches its amount; an entry
        /// already unlocked, or one whose ID has no asset, is left as it is.
        /// </summary>
        private void CheckIfUnlocked(AchievementProgress achievementProgress)
        {
            foreach (var achievement in achievements)
            {
                if (achievement.achievementID.Equals(achievementProgress.achievementID))
                {
                    if (!achievementProgress.unlocked)
                    {
                        if (achievement.amount <= achievementProgress.progress)
                        {
                            achievementProgress.unlocked = true;
                            StartCoroutine(OnAchievementUnlocked(achievement));
                        }
                    }
                    break;
                }
            }
        }

        IEnumerator OnAchievementUnlocked(AchievementInfoScriptableObject achievement)
        {
            // The localized-string lookups below run only when the Steam call returns false.
            if (!SteamScript.Instance.UnlockAchievement(achievement.achievementID))
            {
                LocalizationSettings.StringDatabase.GetLocalizedString("UI", "achievement_unlocked");
                LocalizationSettings.StringDatabase.GetLocalizedString("Achievements", achievement.achievementID + "_desc");
                LocalizationSettings.StringDatabase.GetLocalizedString("Achievements", achievement.achievementID + "_title");
                yield return default(AsyncOperationHandle<Sprite>);
            }
        }
    }
}
