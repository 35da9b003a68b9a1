/*
 * Serializable save data holding achievement progress, story progress and named stat values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CyvoDex.Systems
{
    [Serializable]
    public class Savegame
    {
        public List<AchievementProgress> achievementProgresses = new List<AchievementProgress>();

        public StoryProgress storyProgress = new StoryProgress();

        public List<Stats> stats = new List<Stats>();

        /// <summary>
        /// Resetting replaces stats and story progress with fresh objects but keeps the achievement
        /// list, so unlocks and counters survive a story reset.
        /// </summary>
        public void ResetSavegame()
        {
            this.stats = new List<Stats>();
            this.storyProgress = new StoryProgress();
        }
    }

    [Serializable]
    public class Stats
    {
        public string statID;
        public int value;
    }

    [Serializable]
    public class StoryProgress
    {
        public StoryChapter currentChapter;
        /// <summary>
        /// Starts empty rather than null, like every list here, so code reading a fresh save finds
        /// empty values.
        /// </summary>
        public string lastScenePlayed = "";
        public int checkpoint;
        public List<int> collectibles = new List<int>();
        public List<int> inventory = new List<int>();
        public List<int> finishedChapters = new List<int>();
        public List<int> durosEarned = new List<int>();
        public List<StoryChapter> chaptersCompleted = new List<StoryChapter>();
    }
}
