/*
 * Moves the story to another scene. It saves progress for the next chapter and scene at checkpoint
 * 0, disables player movement and aiming, waits one second and then starts loading the scene.
 */
using System.Collections;
using CyvoDex.Player;
using UnityEngine;

namespace CyvoDex.Systems
{
    public class StorySceneChanger : MonoBehaviour
    {
        [SerializeField] StoryChapter nextChapter;
        [SerializeField] string nextScene;
        [SerializeField] bool isChapterCompleted;
        [SerializeField] StoryCheckpointSaver storyCheckPointSaver;

        PlayerMovement playerMovement;
        AimManager aimManager;

        private void Awake()
        {
            playerMovement = FindObjectOfType<PlayerMovement>();
            aimManager = FindObjectOfType<AimManager>();
        }

        public void ChangeScene()
        {
            StartCoroutine(LoadingCoroutine());
        }

        IEnumerator LoadingCoroutine()
        {
            // Saving comes first, so progress already points at the next scene while it loads.
            storyCheckPointSaver.SaveCheckpointAndChapter(nextChapter, nextScene, isChapterCompleted);

            playerMovement.DisableMovement();

            aimManager.Deactivate();

            // This wait uses scaled time, so it does not end while timeScale is 0.
            yield return new WaitForSeconds(1.0f);

            SceneLoader.Instance.LoadSceneAsync(nextScene);
        }
    }
}
