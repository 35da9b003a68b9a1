// Stand-in for Unity's UI package (UnityEngine.UI, RectTransform, Canvas, CanvasGroup): a plain replacement for this project's tests, not Unity's code.
using System;
using UnityEngine.Events;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public bool interactable { get; set; } = true;
    }
}

namespace UnityEngine.UI
{
    public class GraphicRaycaster : MonoBehaviour { }

    public class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public virtual Material material { get; set; }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        float fill = 1f;
        public Sprite sprite { get; set; }
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public int resizeTextMaxSize { get; set; } = 40;
    }

    public struct Navigation
    {
        /// <summary>
        /// Unity's enum also has Horizontal (1) and Vertical (2); this stub keeps only None,
        /// Automatic and Explicit.
        /// </summary>
        public enum Mode { None = 0, Automatic = 3, Explicit = 4 }
        public Mode mode { get; set; }
        public Selectable selectOnUp { get; set; }
        public Selectable selectOnDown { get; set; }
        public Selectable selectOnLeft { get; set; }
        public Selectable selectOnRight { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
        public Navigation navigation { get; set; } = new Navigation { mode = Navigation.Mode.Automatic };

        // Unity's rule: active, interactable, and no enabled CanvasGroup above it blocks interaction.
        internal bool IsInteractable()
        {
            if (!isActiveAndEnabled || !interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
                if (t.GetComponent<CanvasGroup>() is CanvasGroup g && g.enabled && !g.interactable) return false;
            return true;
        }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        // Host call: a click or submit on the button.
        public void Click() { if (IsInteractable()) onClick.Invoke(); }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        float current;
        public float minValue = 0f, maxValue = 1f;
        public bool wholeNumbers;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float value
        {
            get => current;
            set
            {
                float v = Mathf.Clamp(value, Mathf.Min(minValue, maxValue), Mathf.Max(minValue, maxValue));
                if (wholeNumbers) v = Mathf.Round(v);
                if (v == current) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        float current;
        /// <summary>
        /// Setting value here only clamps it; Unity's Scrollbar also raises an onValueChanged
        /// event, which this stub does not have.
        /// </summary>
        public float value { get => current; set => current = Mathf.Clamp01(value); }
    }
}
