/*
 * Button that sends chapterToLoad to a StoryChapterUIButton for rendering, and becomes
 * non-interactable when save data shows requirementChapter's story chapter isn't completed.
 */
using UnityEngine;
using UnityEngine.UI;
using CyvoDex.Systems;

namespace CyvoDex.UI {
    public class LoadStoryChapterButton : MonoBehaviour {

        [SerializeField] private StoryChapterInfoScriptableObject chapterToLoad;
        [SerializeField] private StoryChapterInfoScriptableObject requirementChapter;
        [SerializeField] private StoryChapterUIButton storyButton;
        [SerializeField] private Button buttonUI;
        [SerializeField] private bool hasRequirementChapter = true;

        private void Start() {
            // Checks the save at once if it's loaded, otherwise waits for OnSavegameLoaded to be
            // called.
            buttonUI.onClick.AddListener(() => OnClick());
            if (SavegameManager.Instance.isSavegameLoaded) {
                OnSavegameLoaded();
            }
        }

        public void OnSavegameLoaded() {
            // When hasRequirementChapter is false requirementChapter is never read. The button is
            // only disabled here, never re-enabled.
            if (hasRequirementChapter && !SavegameManager.Instance.IsThisChapterCompleted(requirementChapter.storyChapter)) {
                buttonUI.interactable = false;
            }
        }

        public void OnClick() {
            storyButton.Render(chapterToLoad);
        }
    }
}
