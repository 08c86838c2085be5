// Stand-in for UnityEngine.UI: graphics keep their values; Button invokes onClick when active and interactable;
// Slider clamps and fires onValueChanged; InputField takes typed characters through onValidateInput, characterLimit
// and onValueChanged.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        internal Color colorValue = Color.white;
        internal bool raycastTargetValue = true;

        public Color color { get => colorValue; set => colorValue = value; }
        public bool raycastTarget { get => raycastTargetValue; set => raycastTargetValue = value; }
        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        internal Sprite spriteValue;
        internal float alphaHitValue;

        public Sprite sprite { get => spriteValue; set => spriteValue = value; }
        public float alphaHitTestMinimumThreshold { get => alphaHitValue; set => alphaHitValue = value; }

        public void SetNativeSize()
        {
            // Unlike Unity's Image.SetNativeSize, which divides the sprite's rect by the
            // pixels-per-unit ratio and also sets anchorMax to anchorMin, this stub copies the raw
            // sprite rect size into sizeDelta and leaves the anchors as they are.
            if (spriteValue != null && rectTransform != null) rectTransform.sizeDelta = spriteValue.rect.size;
        }
    }

    public class RawImage : MaskableGraphic
    {
        internal Texture textureValue;
        internal Rect uvRectValue = new Rect(0f, 0f, 1f, 1f);

        public Texture texture { get => textureValue; set => textureValue = value; }
        public Rect uvRect { get => uvRectValue; set => uvRectValue = value; }

        public void SetNativeSize()
        {
            // Unlike Unity, which scales the texture size by uvRect's width and height, rounds it
            // and collapses anchorMax onto anchorMin, this stub uses the full texture width and
            // height and leaves the anchors alone.
            if (textureValue != null && rectTransform != null)
                rectTransform.sizeDelta = new Vector2(textureValue.width, textureValue.height);
        }
    }

    public class Text : MaskableGraphic
    {
        internal string textValue = "";
        internal float fontSizeValue = 14f;
        [NonSerialized] readonly TextGenerator generator = new TextGenerator();

        public string text { get => textValue; set => textValue = value ?? ""; }

        // Laid out as the canvas would: the text wrapped to this graphic's width.
        public TextGenerator cachedTextGenerator
        {
            get
            {
                generator.Populate(textValue, GetGenerationSettings(rectTransform != null ? rectTransform.rect.size : Vector2.zero));
                return generator;
            }
        }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents) =>
            new TextGenerationSettings { width = extents.x, fontSize = fontSizeValue };
    }

    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public float colorMultiplier { get; set; }
    }

    public struct Navigation
    {
        public enum Mode { None = 0 }
        public Mode mode { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        internal bool interactableValue = true;
        internal Navigation navigationValue;
        internal ColorBlock colorsValue;

        public bool interactable { get => interactableValue; set => interactableValue = value; }
        public Image image => GetComponent<Image>();
        public Navigation navigation { get => navigationValue; set => navigationValue = value; }
        public ColorBlock colors { get => colorsValue; set => colorsValue = value; }

        internal bool IsInteractable()
        {
            if (!interactableValue || !isActiveAndEnabled) return false;
            for (Transform t = transform; t != null; t = t.parent)
                foreach (CanvasGroup cg in t.gameObject.components.OfType<CanvasGroup>())
                    if (cg.enabledValue && !cg.interactableValue) return false;
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        internal ButtonClickedEvent onClickValue = new ButtonClickedEvent();
        public ButtonClickedEvent onClick => onClickValue;

        public void OnPointerClick(PointerEventData eventData)
        {
            // eventData is ignored here, so a click with any button fires onClick; Unity's Button
            // returns early for anything but the left button.
            if (IsInteractable()) onClickValue.Invoke();
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        internal float minValueValue;
        internal float maxValueValue = 1f;
        internal float valueValue;
        internal SliderEvent onValueChangedValue = new SliderEvent();

        public SliderEvent onValueChanged => onValueChangedValue;
        public float minValue { get => minValueValue; set { minValueValue = value; this.value = valueValue; } }
        public float maxValue { get => maxValueValue; set { maxValueValue = value; this.value = valueValue; } }

        public float value
        {
            get => valueValue;
            set
            {
                float v = Mathf.Clamp(value, minValueValue, maxValueValue);
                if (v == valueValue) return;
                valueValue = v;
                onValueChangedValue.Invoke(v);
            }
        }
    }

    // The legacy InputField: one field at a time has the focus (the EventSystem's selection); typed characters go
    // through onValidateInput, the line type and characterLimit, and each change fires onValueChanged.
    public class InputField : Selectable
    {
        public enum LineType { SingleLine, MultiLineNewline }
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        public class OnChangeEvent : UnityEvent<string> { }

        internal static InputField focused;

        internal string textValue = "";
        internal int characterLimitValue;
        internal LineType lineTypeValue;
        internal Text textComponentValue;
        internal Graphic placeholderValue;
        internal OnChangeEvent onValueChangedValue = new OnChangeEvent();
        [NonSerialized] int caret;

        [field: NonSerialized] public OnValidateInput onValidateInput { get; set; }
        public OnChangeEvent onValueChanged => onValueChangedValue;
        public int characterLimit { get => characterLimitValue; set => characterLimitValue = value; }
        public LineType lineType { get => lineTypeValue; set => lineTypeValue = value; }
        public Text textComponent => textComponentValue;
        public Graphic placeholder => placeholderValue;
        public bool isFocused => focused == this;
        public int caretPosition { get => Math.Min(caret, textValue.Length); set => caret = Math.Clamp(value, 0, textValue.Length); }

        // Set from code as Unity does it: newlines dropped on a single line, each character through the validator.
        public string text
        {
            get => textValue;
            set
            {
                string v = value ?? "";
                if (lineTypeValue == LineType.SingleLine) v = v.Replace("\n", "").Replace("\t", "");
                if (onValidateInput != null)
                {
                    string validated = "";
                    foreach (char c in v)
                    {
                        char k = onValidateInput(validated, validated.Length, c);
                        if (k != '\0') validated += k;
                    }
                    v = validated;
                }
                if (characterLimitValue > 0 && v.Length > characterLimitValue) v = v.Substring(0, characterLimitValue);
                if (v == textValue) return;
                Change(v, Math.Min(caret, v.Length));
            }
        }

        public void ActivateInputField()
        {
            // Unity's ActivateInputField does nothing on a field that is inactive or not
            // interactable, and otherwise only takes the focus on its next update; this stub takes
            // the focus at once in every case and puts the caret at the end of the text.
            focused = this;
            caret = textValue.Length;
        }

        public void DeactivateInputField()
        {
            if (focused == this) focused = null;
        }

        /// <summary>
        /// The shift argument is ignored here; in Unity, passing true extends the selection to the
        /// end of the text instead of collapsing it there.
        /// </summary>
        public void MoveTextEnd(bool shift) => caret = textValue.Length;

        void Change(string v, int newCaret)
        {
            textValue = v;
            caret = newCaret;
            if (textComponentValue != null) textComponentValue.text = v;
            if (placeholderValue != null) placeholderValue.enabled = v.Length == 0;
            onValueChangedValue.Invoke(v);
        }

        // One typed character, as the field takes a key press.
        internal void Type(char c)
        {
            if (c == '\n' && lineTypeValue != LineType.MultiLineNewline) return;
            int at = caretPosition;
            if (onValidateInput != null) c = onValidateInput(textValue, at, c);
            if (c == '\0') return;
            if (characterLimitValue > 0 && textValue.Length >= characterLimitValue) return;
            Change(textValue.Insert(at, c.ToString()), at + 1);
        }

        internal void Backspace()
        {
            int at = caretPosition;
            if (at > 0) Change(textValue.Remove(at - 1, 1), at - 1);
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ScaleWithScreenSize }
        internal ScaleMode uiScaleModeValue = ScaleMode.ScaleWithScreenSize;
        public ScaleMode uiScaleMode => uiScaleModeValue;
    }

    public class GraphicRaycaster : BaseRaycaster
    {
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            foreach (GameObject g in Hits(Descendants(transform), eventData.position))
                resultAppendList.Add(new RaycastResult { hit = g });
        }

        static IEnumerable<GameObject> Descendants(Transform t)
        {
            yield return t.gameObject;
            foreach (Transform c in t.children.ToArray())
                foreach (GameObject g in Descendants(c))
                    yield return g;
        }
    }
}

namespace UnityEngine.UI
{
    // Stands in for the Horizontal / Vertical Layout Group a scene puts on a container: the active children are
    // placed one after another in sibling order (a vertical one from the bottom up when reversed), centred on the
    // container, once a frame as Unity rebuilds layouts before drawing.
    internal sealed class LinearLayout : Behaviour
    {
        internal bool vertical;
        internal bool bottomUp;
        internal float spacing;

        internal void Apply()
        {
            var items = new List<RectTransform>();
            foreach (Transform child in transform.children)
                if (child is RectTransform rt && child.gameObject.activeSelf) items.Add(rt);
            float Size(RectTransform rt) => vertical ? rt.sizeDelta.y : rt.sizeDelta.x;
            float total = items.Sum(Size) + spacing * Math.Max(0, items.Count - 1);
            float at = -total / 2f;
            foreach (RectTransform rt in items)
            {
                float centre = at + Size(rt) / 2f;
                rt.anchorMin = rt.anchorMax = new Vector2(0.5f, 0.5f);
                rt.anchoredPosition = vertical ? new Vector2(0f, bottomUp ? centre : -centre) : new Vector2(centre, 0f);
                at += Size(rt) + spacing;
            }
        }
    }
}
