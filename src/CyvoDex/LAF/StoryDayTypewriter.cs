/*
 * Types the current chapter's localized daysGone text, then fades it out and deactivates this
 * object.
 */
using System.Collections;
using UnityEngine;
using PixelCrushers.DialogueSystem;
using CyvoDex.Systems;

using TMPro;
using DG.Tweening;

namespace CyvoDex.LAF {
    public class StoryDayTypewriter : MonoBehaviour {

        private StoryCheckpointSaver storyCheckPointSaver;

        [SerializeField] private TextMeshProUGUI text;
        [SerializeField] private TextMeshProTypewriterEffect typewriterEffect;

        private void Awake() {
            storyCheckPointSaver = FindObjectOfType<StoryCheckpointSaver>();
        }

        public void Show() {
            typewriterEffect.PlayText(storyCheckPointSaver.currentStoryChapterInfo.daysGone.GetLocalizedString());
            // Timing counts from Show, not from the end of typing: 3 s visible, a 3 s fade to zero
            // alpha, then 0.5 s more before deactivation, 6.5 s in all.
            StartCoroutine(HideCoroutine());
        }

        private IEnumerator HideCoroutine() {
            yield return new WaitForSeconds(3);
            text.DOFade(0, 3);
            yield return new WaitForSeconds(3.5f);
            gameObject.SetActive(false);
        }
    }
}
