// Stand-in for Unity UI (UnityEngine Canvas/CanvasGroup, UnityEngine.UI graphics, buttons and layout): plain data holders, nothing drawn.
using System;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] bool m_BlocksRaycasts = true;

        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable => m_Interactable;
        public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;

        public virtual Color color { get => m_Color; set => m_Color = value; }
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;
        [SerializeField] bool m_PreserveAspect;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public bool preserveAspect { get => m_PreserveAspect; set => m_PreserveAspect = value; }
    }

    public class RawImage : Graphic
    {
        [SerializeField] Texture m_Texture;

        public Texture texture { get => m_Texture; set => m_Texture = value; }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] int m_FontSize = 14;

        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public int fontSize => m_FontSize;
    }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }

        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = Color.white,
            highlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f),
        };
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] ColorBlock m_Colors = ColorBlock.defaultColorBlock;

        public ColorBlock colors { get => m_Colors; set => m_Colors = value; }

        /// No enabled CanvasGroup above it (or on it) turns interaction off.
        public bool IsInteractable()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.interactable) return false;
            }
            return true;
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick => m_OnClick;

        /// A click reaches onClick only while the button is active and interactable.
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) m_OnClick.Invoke();
        }
    }

    public class GraphicRaycaster : UIBehaviour { }

    public static class LayoutUtility
    {
        /// A character's width, in font sizes, for both the height and the width estimates.
        const float charWidthPerFontSize = 0.5f;

        /// A plain estimate from the TextMeshProUGUI or Text on the rect: characters half the font size wide,
        /// wrapped to the rect's width, lines 1.2 font sizes tall. Never taller when wider.
        public static float GetPreferredHeight(RectTransform rect)
        {
            var tmp = rect.GetComponent<TMPro.TextMeshProUGUI>();
            if (tmp != null) return TextHeight(tmp.text, tmp.fontSize, rect.rect.width);
            var text = rect.GetComponent<Text>();
            if (text != null) return TextHeight(text.text, text.fontSize, rect.rect.width);
            return 0;
        }

        /// The width of the text unwrapped: its longest line, characters half the font size wide.
        public static float GetPreferredWidth(RectTransform rect)
        {
            var tmp = rect.GetComponent<TMPro.TextMeshProUGUI>();
            if (tmp == null || string.IsNullOrEmpty(tmp.text)) return 0;
            return tmp.text.Replace("\r", "").Split('\n').Max(l => l.Length) * tmp.fontSize * charWidthPerFontSize;
        }

        internal static float TextHeight(string text, float fontSize, float width)
        {
            if (string.IsNullOrEmpty(text) || fontSize <= 0) return 0;
            float charWidth = fontSize * charWidthPerFontSize;
            int perLine = Math.Max(1, (int)Math.Floor(width / charWidth + 1e-4f));
            int lines = 0;
            foreach (string paragraph in text.Replace("\r", "").Split('\n'))
                lines += Math.Max(1, (paragraph.Length + perLine - 1) / perLine);
            return lines * fontSize * 1.2f;
        }
    }

    public static class LayoutRebuilder
    {
        /// Nothing is laid out; sizes are computed when asked.
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
