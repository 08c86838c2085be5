// Stand-in for TextMesh Pro (TMPro): a text graphic that keeps its text, colour and size and measures its width
// with the stand-in's plain text measure.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        internal string textValue = "";
        internal float fontSizeValue = 36f;
        internal Material fontSharedMaterialValue;

        public string text { get => textValue; set => textValue = value ?? ""; }
        public float fontSize => fontSizeValue;
        public Material fontSharedMaterial { get => fontSharedMaterialValue; set => fontSharedMaterialValue = value; }
        public float preferredWidth => UnityEngine.StandIn.TextMeasure.Width(textValue, fontSizeValue);
        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false) { }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
