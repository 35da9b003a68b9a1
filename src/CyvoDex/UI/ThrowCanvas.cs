/*
 * Shows a throw amount by setting throwImage's fill; Unity clamps fillAmount to the 0–1 range.
 */
using UnityEngine;
using UnityEngine.UI;

using CyvoDex.Interactables;

namespace CyvoDex.UI {
    public class ThrowCanvas : MonoBehaviour {

        [SerializeField] public Image throwImage;

        public void ShowAmount(float value) {
            throwImage.fillAmount = value;
        }
    }
}
