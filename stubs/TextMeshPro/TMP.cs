// Stand-in for TextMeshPro (namespace TMPro): a plain replacement for this project's tests, not the TextMeshPro package.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public float alpha { get => color.a; set { Color c = color; c.a = value; color = c; } }
        public int maxVisibleCharacters { get; set; } = 99999;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
