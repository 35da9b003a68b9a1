/*
 * Points a SceneButton at the last scene played from story progress, or hides this object when no
 * scene is recorded, once save data is loaded.
 */
using UnityEngine;
using CyvoDex.Systems;

namespace CyvoDex.UI {
    public class StoryContinueButton : MonoBehaviour {

        [SerializeField] private SceneButton sceneButton;

        private void Start() {
            if (SavegameManager.Instance.isSavegameLoaded) {
                OnSavegameLoaded();
            }
        }

        public void OnSavegameLoaded() {
            CheckContinue();
        }

        private void CheckContinue() {
            StoryProgress storyProgress = SavegameManager.Instance.GetStoryProgress();
            // Null and empty names both hide the button; any other string is copied into
            // sceneButton so clicking loads that scene.
            if (storyProgress.lastScenePlayed == null || storyProgress.lastScenePlayed.Equals("")) {
                gameObject.SetActive(false);
            } else {
                sceneButton.nameOfTheScene = storyProgress.lastScenePlayed;
            }
        }
    }
}
