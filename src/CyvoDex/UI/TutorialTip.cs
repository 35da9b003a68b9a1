/*
 * Fades a tip's pictures, background and text in or out with DOTween.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CyvoDex.UI
{
    public class TutorialTip : MonoBehaviour
    {
        [SerializeField] private Image background;
        [SerializeField] private Image keyboardPicture;
        [SerializeField] private Image gamepadPicture;
        [SerializeField] private TextMeshPro text;

        /// <summary>
        /// Showing takes 0.5 seconds and hiding 0.1, so a tip disappears faster than it appears.
        /// </summary>
        private float timeToShow = 0.5f;
        private float timeToHide = 0.1f;

        /// <summary>
        /// Guards Show so repeat calls don't restart the fade-in; Hide always runs and clears it,
        /// so Show works again afterwards.
        /// </summary>
        private bool showing = false;

        public void Show()
        {
            if (showing)
                return;

            showing = true;
            keyboardPicture.DOFade(1, timeToShow);
            gamepadPicture.DOFade(1, timeToShow);
            // The background fades only to 30 percent opacity, while the pictures and text become
            // fully opaque.
            background.DOFade(0.3f, timeToShow);
            text.DOFade(1, timeToShow);
        }

        public void Hide()
        {
            showing = false;
            keyboardPicture.DOFade(0, timeToHide);
            gamepadPicture.DOFade(0, timeToHide);
            background.DOFade(0, timeToHide);
            text.DOFade(0, timeToHide);
        }
    }
}
