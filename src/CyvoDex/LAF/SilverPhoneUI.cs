/*
 * Shows or hides phoneGO at the start of each Dialogue System conversation depending on the
 * speaker. It finds the DialogueSystemController when enabled and subscribes to its conversation
 * events, unsubscribing when disabled.
 */
using System.Collections;

using UnityEngine;
using PixelCrushers.DialogueSystem;
using UnityEngine.Localization;

namespace CyvoDex.LAF
{
	public class SilverPhoneUI : MonoBehaviour
	{
        private DialogueSystemController controller;
        [SerializeField] private GameObject phoneGO;

        private void OnEnable()
        {
            // Looked up again on each enable; if none exists no events are hooked and the phone is
            // never toggled.
            controller = FindObjectOfType<DialogueSystemController>();

            if (controller != null)
            {
                // Subscribed while enabled and removed in OnDisable.
                controller.conversationEnded += OnConversationEnd;
                controller.conversationStarted += OnConversationStart;
            }
        }

        private void OnDisable()
        {
            if (controller != null)
            {
                controller.conversationEnded -= OnConversationEnd;
                controller.conversationStarted -= OnConversationStart;
            }
        }

        private void OnConversationEnd(Transform t)
        {
        }

        private void OnConversationStart(Transform t)
        {
            StartCoroutine(WaitCoroutine());
        }

        private IEnumerator WaitCoroutine()
        {
            // Three end-of-frame yields pass before the conversation state is read.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            var speakerName = controller.CurrentConversationState.subtitle.speakerInfo.nameInDatabase;
            // Speakers whose database name contains either substring hide the phone; all others
            // show it. Contains is case-sensitive here.
            if (speakerName.Contains("Jes") || speakerName.Contains("Interfono")) {
                phoneGO.SetActive(false);
            } else {
                phoneGO.SetActive(true);
            }
        }
    }
}
