/*
 * Shows the current story chapter's localized title and subtitle: texts are filled at Start from
 * StoryCheckpointSaver, Show plays the audio and reveals both texts after textDelay, and Hide
 * deactivates them again.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using CyvoDex.Systems;

namespace CyvoDex.LAF {
    public class StoryChapterTitle : MonoBehaviour {

        [SerializeField] private TextMeshProUGUI title;
        [SerializeField] private TextMeshProUGUI subtitle;
        [SerializeField] private AudioSource audioSource;
        [SerializeField] private float textDelay;

        private StoryCheckpointSaver storyCheckPointSaver;

        private void Awake() {
            storyCheckPointSaver = FindObjectOfType<StoryCheckpointSaver>();
        }

        private void Start() {
            title.text = storyCheckPointSaver.currentStoryChapterInfo.chapterTitle.GetLocalizedString();
            subtitle.text = storyCheckPointSaver.currentStoryChapterInfo.chapterSubtitle.GetLocalizedString();
        }

        public void Show() {
            StartCoroutine(ShowCoroutine());
        }

        private IEnumerator ShowCoroutine() {
            audioSource.Play();
            // WaitForSeconds uses scaled time, so the reveal is held back while Time.timeScale is
            // zero.
            yield return new WaitForSeconds(textDelay);
            title.gameObject.SetActive(true);
            subtitle.gameObject.SetActive(true);

        }

        /// <summary>
        /// Doesn't stop a pending ShowCoroutine, so calling Hide within textDelay of Show lets the
        /// texts reappear.
        /// </summary>
        public void Hide() {
            title.gameObject.SetActive(false);
            subtitle.gameObject.SetActive(false);
        }
    }
}
