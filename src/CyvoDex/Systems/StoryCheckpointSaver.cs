/*
 * Connects a scene's checkpoints to the savegame. On start, or when told the savegame has loaded,
 * it finds the listed StoryCheckpoint whose ID matches the stored progress and loads it. Saving
 * stores chapter, scene and checkpoint ID through SavegameManager and raises the saved event. A
 * completed chapter also resets the dialogue database and marks the current chapter done before
 * the new progress is written.
 */
using PixelCrushers.DialogueSystem;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace CyvoDex.Systems
{
    public class StoryCheckpointSaver : MonoBehaviour
    {
        /// <summary>
        /// With this off, the savegame is noted but no checkpoint is restored.
        /// </summary>
        [SerializeField] private bool loadCurrentCheckpoint = true;

        public StoryChapterInfoScriptableObject currentStoryChapterInfo;
        [SerializeField] List<StoryCheckpoint> checkpoints;


        [SerializeField] private GameEvent onCheckpointLoadedGE;
        [SerializeField] private GameEvent onCheckpointSavedGE;
        private void Start()
        {
            // If the savegame is not loaded yet, nothing is restored here, and OnSavegameLoaded
            // has to run later for the checkpoint to load.
            if (SavegameManager.Instance.isSavegameLoaded)
            {
                OnSavegameLoaded();
            }
        }
        public void OnSavegameLoaded()
        {
            PrintCurrentSceneInSavegame();

            if (loadCurrentCheckpoint)
            {
                LoadCurrentCheckpoint();
            }
        }

        private void LoadCurrentCheckpoint()
        {
            foreach (StoryCheckpoint currentCheckpoint in checkpoints)
            {
                // The first listed checkpoint with the stored ID wins. If none matches, nothing
                // loads and the loaded event is not raised.
                if (currentCheckpoint.checkpointID == SavegameManager.Instance.GetStoryProgress().checkpoint)
                {
                    currentCheckpoint.LoadCheckpoint();
                    onCheckpointLoadedGE.Raise();
                    return;
                }
            }
        }

        public void PrintCurrentSceneInSavegame()
        {
        }

        public void SaveCheckpoint(int checkpointID)
        {
            // A plain checkpoint save never completes a chapter. The chapter comes from
            // currentStoryChapterInfo and the scene from the active scene.
            SaveCheckpointAndChapter(currentStoryChapterInfo.storyChapter, SceneManager.GetActiveScene().name, checkpointID, false);
        }

        public void SaveCheckpointAndChapter(StoryChapter storyChapter, string sceneName, bool isCurrentChapterCompleted)
        {
            // A chapter change without a checkpoint starts the chosen chapter at checkpoint 0.
            SaveCheckpointAndChapter(storyChapter, sceneName, 0, isCurrentChapterCompleted);
        }

        public void SaveCheckpointAndChapter(StoryChapter storyChapter, string sceneName, int checkpoint, bool isCurrentChapterCompleted)
        {
            // Dialogue variables are reset only when the chapter is completed, so the next one
            // starts from the database defaults, as a chapter chosen in the menu does.
            if (isCurrentChapterCompleted)
            {
                DialogueManager.ResetDatabase();
                // The chapter marked completed is currentStoryChapterInfo's, not the storyChapter
                // argument that is saved as progress next.
                SavegameManager.Instance.SetThisChapterCompleted(currentStoryChapterInfo.storyChapter);
            }

            SavegameManager.Instance.SaveStoryProgress(storyChapter, sceneName, checkpoint);
            onCheckpointSavedGE.Raise();
        }
    }
}
