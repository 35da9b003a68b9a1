/*
 * Marks a spot in a scene where the story can be saved and resumed. Enabling it saves its ID
 * through StoryCheckpointSaver and invokes onCheckpointLoaded. Loading it from a save moves the
 * player to the spawn point after an end-of-frame wait and invokes the same event without saving
 * again.
 */
using CyvoDex.Player;
using PixelCrushers.DialogueSystem;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace CyvoDex.Systems
{
    public class StoryCheckpoint : MonoBehaviour
    {
        /// <summary>
        /// StoryCheckpointSaver matches this ID against the checkpoint stored in story progress.
        /// </summary>
        public int checkpointID;
        
        public UnityEvent onCheckpointLoaded;

        [SerializeField] private StoryCheckpointSaver checkpointSaver;
        [SerializeField] private Transform playerSpawnPoint;
        private WalkingMovement player;

        private void Awake()
        {
            player = FindObjectOfType<WalkingMovement>();

            if (checkpointSaver == null)
            {
                // A saver assigned in the inspector takes priority over the first one found in the
                // scene.
                checkpointSaver = FindObjectOfType<StoryCheckpointSaver>();
            }
        }

        /// <summary>
        /// Saves this checkpoint without invoking onCheckpointLoaded.
        /// </summary>
        public void EnableCheckpointWithoutApplyingChanges()
        {
            checkpointSaver.SaveCheckpoint(checkpointID);
        }

        public void EnableCheckpoint(bool saveGame = true)
        {
            if (saveGame)
            {
                checkpointSaver.SaveCheckpoint(checkpointID);
            }

            onCheckpointLoaded.Invoke();
        }

        public void LoadCheckpoint()
        {
            StartCoroutine(DelaySpawning());
        }

        private IEnumerator DelaySpawning()
        {
            yield return new WaitForEndOfFrame();

            player.transform.SetPositionAndRotation(playerSpawnPoint.position, playerSpawnPoint.rotation);

            // Passing false avoids writing the checkpoint that was just loaded back to the save.
            EnableCheckpoint(false);
        }

        /// <summary>
        /// Editor context-menu action that resets dialogue variables, saves this checkpoint and
        /// runs its event.
        /// </summary>
        [ContextMenu("Reset savegame and trigger save")]
        private void ResetSavegameAndSaveCheckpoint()
        {
            DialogueManager.ResetDatabase();
            checkpointSaver.SaveCheckpoint(checkpointID);
            onCheckpointLoaded.Invoke();
        }
    }
}
