// A small replacement of the TextMesh Pro plug-in (TMPro), not its code: only the members that the
// program calls. Nothing is drawn; a text measures itself with the engine stand-in's plain rule (a CJK
// character is fontSize wide, any other half of it; a line is fontSize * 1.2 high), leaves rich-text tags
// out and wraps at the width of its rect.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft = 257, TopRight = 260, Center = 514 }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] string m_text = "";
        public float fontSize = 36f;
        public TextAlignmentOptions alignment = TextAlignmentOptions.TopLeft;

        public virtual string text { get => m_text; set => m_text = value ?? ""; }

        string[] Lines => Regex.Replace(m_text, "<[^>]+>", "").Split('\n');
        float Width(string line) => line.Sum(c => c >= 0x2E80 ? fontSize : fontSize * 0.5f);

        public float preferredWidth => Lines.Select(Width).DefaultIfEmpty(0f).Max();
        public float preferredHeight
        {
            get
            {
                float width = rectTransform != null ? rectTransform.rect.width : 0f;
                int lines = Lines.Sum(l => width > 0 && Width(l) > width ? (int)Math.Ceiling(Width(l) / width) : 1);
                return lines * fontSize * 1.2f;
            }
        }
    }

    /// <summary>A text of the UI (on a canvas).</summary>
    public class TextMeshProUGUI : TMP_Text { }

    /// <summary>A text in the scene (a 3D object).</summary>
    public class TextMeshPro : TMP_Text { }

    public class TMP_InputField : Selectable, IPointerClickHandler
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SelectionEvent onSelect = new SelectionEvent();
        public bool shouldHideMobileInput;
        public int caretPosition { get; set; }
        public bool isFocused { get; private set; }
        [SerializeField] string m_Text = "";

        public string text
        {
            get => m_Text;
            set
            {
                value = value ?? "";
                if (m_Text == value) return;
                m_Text = value;
                caretPosition = Math.Min(caretPosition, value.Length);
                onValueChanged.Invoke(value);
            }
        }

        public void MoveTextEnd(bool shift) => caretPosition = m_Text.Length;
        public void ActivateInputField()
        {
            if (!IsInteractable() || isFocused) return;
            isFocused = true;
            Select();
            onSelect.Invoke(m_Text);
        }
        public void DeactivateInputField() => isFocused = false;
        public virtual void OnPointerClick(PointerEventData eventData) => ActivateInputField();

        /// <summary>Types the text as a person would (for the host): focus, then each character.</summary>
        public void Type(string typed)
        {
            ActivateInputField();
            if (!isFocused) return;
            foreach (var c in typed) { text = m_Text + c; MoveTextEnd(false); }
        }
    }
}
