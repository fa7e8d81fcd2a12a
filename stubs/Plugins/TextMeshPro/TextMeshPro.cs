// Stand-in for the TextMesh Pro plug-in: UI and world text components holding their text, colour and font size.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        public string text = "";
        public float fontSize = 36f;

        public float alpha { get { return color.a; } set { Color c = color; c.a = value; color = c; } }
    }

    public class TextMeshProUGUI : TMP_Text { }

    /// <summary>World-space text: not under a Canvas, so never a UI raycast hit.</summary>
    public class TextMeshPro : TMP_Text { }
}
