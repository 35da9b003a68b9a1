/*
 * Queues text notifications, optionally with a sprite, and shows them one at a time through an
 * animator. NewNotification appends to a list and starts a coroutine only if none is running; the
 * coroutine drains the list front-first and clears its handle when empty, so the next notification
 * starts a new one. Translated variants look up text in the localized "Notifications" table or
 * prepend the onItemAdded or onItemRemoved strings. Pause behaviour comes from PauseUIListener.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization.Settings;
using CyvoDex.Systems;

using UnityEngine.UI;
using TMPro;

namespace CyvoDex.UI {
    public class Notification {
        public Sprite sprite;
        public string text;
    }

    public class NotificationManager : PauseUIListener {

        [SerializeField] protected Animator animator;
        [SerializeField] protected TextMeshProUGUI textWithPicture;
        [SerializeField] protected TextMeshProUGUI textAlone;
        [SerializeField] protected Image image;
        [SerializeField] private UnityEngine.Localization.LocalizedString onItemAdded;
        [SerializeField] private UnityEngine.Localization.LocalizedString onItemRemoved;
        protected List<Notification> notifications = new List<Notification>();
        /// <summary>
        /// Non-null while the coroutine runs; acts as the running flag.
        /// </summary>
        protected IEnumerator notificationCoroutine;

        public void NewNotification(string text, Sprite newSprite = null) {
            Notification newNotification = new Notification {
                sprite = newSprite,
                text = text
            };

            notifications.Add(newNotification);

            // Notifications added while one is showing just wait in the list; the running loop
            // picks them up.
            if (notificationCoroutine == null) {
                notificationCoroutine = NotificationCoroutine();
                StartCoroutine(notificationCoroutine);
            }
        }

        public void NewNotificationTranslated(string translationKey, Sprite newSprite = null) {
            TranslateNotification(translationKey, newSprite);
        }

        public void AddItemInInventory(string name) {
            // If onItemAdded localizes to "Added:" and name is "Key", the text is "Added: Key".
            NewNotification(onItemAdded.GetLocalizedString() + " " + name);
        }

        public void RemoveItemInInventory(string name) {
            NewNotification(onItemRemoved.GetLocalizedString() + " " + name);
        }

        protected void TranslateNotification(string translationKey, Sprite newSprite = null) {
            string text = LocalizationSettings.StringDatabase.GetLocalizedString("Notifications", translationKey);
            NewNotification(text, newSprite);
        }

        private IEnumerator NotificationCoroutine() {
            while (notifications.Count > 0) {
                Notification notification = notifications[0];
                notifications.RemoveAt(0);

                // A null sprite selects the text-only layout and hides the image; otherwise the
                // picture layout is used.
                if (notification.sprite == null) {
                    textAlone.text = notification.text;
                    image.enabled = false;
                    textWithPicture.enabled = false;
                    textAlone.enabled = true;
                } else {
                    textWithPicture.text = notification.text;
                    textWithPicture.enabled = true;
                    textAlone.enabled = false;
                    image.enabled = true;
                    image.sprite = notification.sprite;
                }

                animator.SetBool("Show", true);

                // Each notification takes 5 s of scaled time, 4 s shown and 1 s after hiding, so
                // three queued ones take 15 s.
                yield return new WaitForSeconds(4);
                animator.SetBool("Show", false);
                yield return new WaitForSeconds(1);
            }

            notificationCoroutine = null;
        }
    }
}
