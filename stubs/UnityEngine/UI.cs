// Stand-in of the Unity engine (not Unity's code): UnityEngine.UI as data with its events. Nothing is
// drawn; a Text measures itself with a plain per-character rule (a CJK character is fontSize wide, any
// other half of it; a line is fontSize * 1.2 * lineSpacing high).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor { MiddleCenter = 4 }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum RenderMode { ScreenSpaceCamera = 1 }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public bool pixelPerfect { get; set; }
        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;
        internal override void EngineAwake()
        {
            // The root canvas takes the screen size once, when it wakes; Unity keeps resizing a
            // root canvas to follow the screen.
            if (isRootCanvas && transform is RectTransform r) r.sizeDelta = new Vector2(Screen.width, Screen.height);
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
}

namespace UnityEngine.UI
{
    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal => left + right;
        public int vertical => top + bottom;
    }

    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public Material material { get; set; }
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas => GetComponentInParent<Canvas>();
        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        string m_Text = "";
        public Font font;
        public int fontSize = 14;
        public TextAnchor alignment;
        public float lineSpacing = 1f;
        public bool supportRichText = true;
        public HorizontalWrapMode horizontalOverflow;

        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }

        /// <summary>
        /// Every &lt;...&gt; run is removed, while Unity's rich text keeps tags it does not
        /// recognise as visible text.
        /// </summary>
        string Plain => supportRichText ? Regex.Replace(m_Text, "<[^>]+>", "") : m_Text;

        /// <summary>The plain measure of a text, which the text components of the plug-in replacements use
        /// too: the width of its widest line, and the height of its lines, each wrapped at wrapWidth when
        /// that is above 0.</summary>
        public static Vector2 Measure(string plain, float fontSize, float lineSpacing, float wrapWidth)
        {
            var widths = plain.Split('\n').Select(l => l.Sum(c => c >= 0x2E80 ? fontSize : fontSize * 0.5f)).ToArray();
            int lines = widths.Sum(w => wrapWidth > 0 && w > wrapWidth ? (int)Math.Ceiling(w / wrapWidth) : 1);
            return new Vector2(widths.DefaultIfEmpty(0f).Max(), lines * fontSize * 1.2f * lineSpacing);
        }
        public virtual float preferredWidth => Measure(Plain, fontSize, lineSpacing, 0f).x;
        public virtual float preferredHeight =>
            Measure(Plain, fontSize, lineSpacing, horizontalOverflow == HorizontalWrapMode.Wrap && rectTransform != null ? rectTransform.rect.width : 0f).y;
        public override void SetNativeSize() { }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public Sprite overrideSprite { get => m_Override ?? sprite; set => m_Override = value; }
        Sprite m_Override;
        /// <summary>
        /// A plain field with no clamping; Unity's fillAmount setter clamps to the 0 to 1 range.
        /// </summary>
        public float fillAmount = 1f;
        public override void SetNativeSize()
        {
            // Sizes from sprite, while Unity sizes from overrideSprite when one is set and divides
            // by the pixels-per-unit ratio of sprite and canvas.
            if (sprite != null && rectTransform != null) rectTransform.sizeDelta = sprite.rect.size;
        }
    }

    public class Mask : UIBehaviour { }
    public class GraphicRaycaster : BaseRaycaster { }

    /// <summary>
    /// Only holds its settings; Unity's CanvasScaler sets the canvas scale factor from them, which
    /// nothing in this class does.
    /// </summary>
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ScaleWithScreenSize = 1 }
        public enum ScreenMatchMode { MatchWidthOrHeight }
        public ScaleMode uiScaleMode;
        public Vector2 referenceResolution = new Vector2(800, 600);
        public ScreenMatchMode screenMatchMode;
        public float matchWidthOrHeight;
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        bool m_Interactable = true;
        public Graphic targetGraphic;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
        public virtual bool IsInteractable()
        {
            for (var t = transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>()) { if (!g.interactable) return false; if (g.ignoreParentGroups) return m_Interactable; }
            return m_Interactable;
        }
        public virtual void Select() => EventSystem.current?.SetSelectedGameObject(gameObject);
        public virtual void OnPointerDown(PointerEventData eventData) { if (IsInteractable()) Select(); }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Any pointer button clicks here; Unity's Button reacts only to the left button.
            if (!IsActive() || !IsInteractable()) return;
            onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        public Graphic graphic;
        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;

        public ToggleGroup group
        {
            get => m_Group;
            set { m_Group?.UnregisterToggle(this); m_Group = value; if (value != null && isActiveAndEnabled) { value.RegisterToggle(this); if (m_IsOn) value.NotifyToggleOn(this); } }
        }
        public bool isOn { get => m_IsOn; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        void Set(bool value, bool notify)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && isActiveAndEnabled)
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this, notify);
                }
            }
            // Enables or disables the check graphic, while Unity keeps it enabled and cross-fades
            // its alpha to 0 or 1.
            if (graphic != null) graphic.enabled = m_IsOn;
            if (notify) onValueChanged.Invoke(m_IsOn);
        }
        internal override void EngineEnable()
        {
            if (m_Group != null) { m_Group.RegisterToggle(this); if (m_IsOn) m_Group.NotifyToggleOn(this, false); }
        }
        internal override void EngineDisable() { m_Group?.UnregisterToggle(this); }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // As with Button, any pointer button toggles here, not only the left one as in Unity.
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
        readonly List<Toggle> toggles = new List<Toggle>();
        public void RegisterToggle(Toggle toggle) { if (!toggles.Contains(toggle)) toggles.Add(toggle); }
        public void UnregisterToggle(Toggle toggle) => toggles.Remove(toggle);
        public void NotifyToggleOn(Toggle toggle) => NotifyToggleOn(toggle, true);
        /// <summary>
        /// A toggle that is not in the group is accepted here; Unity throws an ArgumentException
        /// for a null toggle or one outside the group.
        /// </summary>
        public void NotifyToggleOn(Toggle toggle, bool sendCallback)
        {
            foreach (var t in toggles.ToArray())
                if (t != toggle)
                {
                    if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
                }
        }
        public bool AnyTogglesOn() => toggles.Any(t => t.isOn);
    }

    public class InputField : Selectable, IPointerClickHandler
    {
        public enum ContentType { Standard, IntegerNumber = 2, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin }
        public enum LineType { SingleLine }
        public enum InputType { Standard, Password = 2 }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        public Text textComponent;
        public Graphic placeholder;
        public ContentType contentType;
        public LineType lineType;
        public InputType inputType;
        public int characterLimit;
        public bool readOnly;
        public bool shouldHideMobileInput { get; set; }
        public char asteriskChar = '*';
        public int caretPosition { get; set; }
        public bool isFocused { get; private set; }
        public bool multiLine => lineType != LineType.SingleLine;
        [SerializeField] string m_Text = "";

        public string text { get => m_Text; set => SetText(value, true); }
        void SetText(string value, bool notify)
        {
            value = value ?? "";
            if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
            if (m_Text == value) { Show(); return; }
            m_Text = value;
            Show();
            if (notify) onValueChanged.Invoke(m_Text);
        }
        void Show()
        {
            if (textComponent != null)
                textComponent.text = contentType == ContentType.Password || contentType == ContentType.Pin || inputType == InputType.Password
                    ? new string(asteriskChar, m_Text.Length) : m_Text;
            // Activates or deactivates the placeholder's GameObject; Unity's InputField only
            // enables or disables the placeholder component.
            if (placeholder != null) placeholder.gameObject.SetActive(m_Text.Length == 0);
        }
        internal override void EngineEnable() => Show();

        /// <summary>Whether a typed character is let in, by contentType as Unity's validation does.</summary>
        public bool Accepts(string current, char c)
        {
            switch (contentType)
            {
                // char.IsDigit, here and in the next two cases, accepts digits of any script;
                // Unity's validation accepts only 0 to 9.
                case ContentType.IntegerNumber: return char.IsDigit(c) || (c == '-' && current.Length == 0);
                case ContentType.DecimalNumber: return char.IsDigit(c) || (c == '.' && !current.Contains('.')) || (c == '-' && current.Length == 0);
                case ContentType.Pin: return char.IsDigit(c);
                case ContentType.Alphanumeric: return char.IsLetterOrDigit(c) && c < 128;
                // Any character but whitespace passes; Unity's email validation accepts only
                // letters, digits, a set of symbols and a single @.
                case ContentType.EmailAddress: return !char.IsWhiteSpace(c);
                // Name falls here and takes any character but a newline; Unity's Name validation
                // accepts only letters, spaces and apostrophes and capitalises each word.
                default: return multiLine || c != '\n';
            }
        }

        /// <summary>Types the text as a person would: focus, each accepted character, then the end of the edit.</summary>
        public void Type(string typed)
        {
            ActivateInputField();
            foreach (var c in typed)
            {
                if (characterLimit > 0 && m_Text.Length >= characterLimit) break;
                if (Accepts(m_Text, c)) text = m_Text + c;
            }
            DeactivateInputField();
        }

        public void ActivateInputField() { if (IsInteractable() && !readOnly) { isFocused = true; Select(); } }
        public void DeactivateInputField()
        {
            if (!isFocused) return;
            isFocused = false;
            onEndEdit.Invoke(m_Text);
        }
        public virtual void OnPointerClick(PointerEventData eventData) => ActivateInputField();
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue, maxValue = 1f;
        public bool wholeNumbers;
        [SerializeField] float m_Value;
        public float value
        {
            get => m_Value;
            set
            {
                float v = Mathf.Clamp(wholeNumbers ? Mathf.Round(value) : value, minValue, maxValue);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    /// <summary>Drags move the content inside the viewport; after a drag it glides with its velocity and is
    /// held inside the bounds: Clamped at once, Elastic at the end of the frame once the drag is over (pulled
    /// past an edge, it is still there for that frame's Update, as in Unity, and then back at the edge).</summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        public enum MovementType { Elastic = 1, Clamped }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true, vertical = true;
        public MovementType movementType = MovementType.Elastic;
        public bool inertia = true;
        public float decelerationRate = 0.135f;
        public float scrollSensitivity = 1f;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        public Vector2 velocity { get; set; }
        bool dragging;
        Vector2 lastPosition;

        RectTransform View => viewport != null ? viewport : transform as RectTransform;
        Vector2 ContentMin => (Vector2)content.localPosition + content.rect.min;

        float Normalized(int axis)
        {
            if (content == null) return 0f;
            float hidden = content.rect.size[axis] - View.rect.size[axis];
            float offset = View.rect.min[axis] - ContentMin[axis];
            if (hidden <= 0) return offset > 0.001f ? 1f : 0f;
            return offset / hidden;
        }
        void SetNormalized(float value, int axis)
        {
            if (content == null) return;
            float hidden = content.rect.size[axis] - View.rect.size[axis];
            float target = View.rect.min[axis] - value * hidden;
            var p = content.anchoredPosition;
            p[axis] += target - ContentMin[axis];
            content.anchoredPosition = p;
            Notify();
        }
        public float horizontalNormalizedPosition { get => Normalized(0); set => SetNormalized(value, 0); }
        public float verticalNormalizedPosition { get => Normalized(1); set => SetNormalized(value, 1); }
        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
        }
        public void StopMovement() => velocity = Vector2.zero;

        void Move(Vector2 delta)
        {
            if (!horizontal) delta.x = 0;
            if (!vertical) delta.y = 0;
            content.anchoredPosition += delta;
            if (!dragging && movementType == MovementType.Clamped) Clamp();
            Notify();
        }
        void Clamp()
        {
            var p = content.anchoredPosition;
            for (int axis = 0; axis < 2; axis++)
            {
                float hidden = Math.Max(0f, content.rect.size[axis] - View.rect.size[axis]);
                float offset = View.rect.min[axis] - ContentMin[axis];
                float fixedOffset = Mathf.Clamp(offset, 0f, hidden);
                if (axis == 1 && hidden == 0) fixedOffset = ContentMin[axis] + content.rect.size[axis] - View.rect.max[axis] + offset;
                if (Math.Abs(fixedOffset - offset) > 0.001f) { p[axis] -= fixedOffset - offset; velocity = new Vector2(axis == 0 ? 0 : velocity.x, axis == 1 ? 0 : velocity.y); }
            }
            content.anchoredPosition = p;
        }
        void Notify()
        {
            var n = normalizedPosition;
            if (n != lastPosition) { lastPosition = n; onValueChanged.Invoke(n); }
        }

        public virtual void OnBeginDrag(PointerEventData eventData) { if (content != null) { dragging = true; velocity = Vector2.zero; } }
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!dragging || content == null) return;
            // The pointer's delta moves the content one for one, and velocity comes from that
            // delta; Unity maps the pointer into the viewport's local space and, in Elastic mode,
            // damps how far the content goes past an edge.
            Move(eventData.delta);
            if (Time.unscaledDeltaTime > 0) velocity = eventData.delta / Time.unscaledDeltaTime;
        }
        public virtual void OnEndDrag(PointerEventData eventData)
        {
            dragging = false;
            if (content != null && movementType == MovementType.Clamped) Clamp();
            // Elastic content is pulled back in one step by LateUpdate, whereas Unity eases it
            // back over the elasticity time.
            snapBack = movementType == MovementType.Elastic;
            if (!inertia) velocity = Vector2.zero;
        }
        bool snapBack;
        void LateUpdate()
        {
            if (!snapBack || dragging || content == null) return;
            Clamp();
            Notify();
            snapBack = velocity != Vector2.zero;
        }
        /// <summary>
        /// The scroll delta is added as it is; Unity's ScrollRect flips its y and, when only one
        /// axis scrolls, moves along that axis by the larger component.
        /// </summary>
        public virtual void OnScroll(PointerEventData eventData) { if (content != null) Move(eventData.scrollDelta * scrollSensitivity); }

        internal override void EngineUpdate()
        {
            if (dragging || content == null || velocity == Vector2.zero) return;
            float dt = Time.unscaledDeltaTime;
            velocity *= Mathf.Pow(decelerationRate, dt);
            if (velocity.magnitude < 1f) velocity = Vector2.zero;
            Move(velocity * dt);
        }
    }

    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout;
        public float preferredWidth = -1, preferredHeight = -1;
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { PreferredSize = 2 }
        public FitMode horizontalFit, verticalFit;
        internal override void EngineUpdate() => Layout.Fit(this);
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();
        internal override void EngineUpdate() => Layout.Arrange(this);
    }
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
        public bool childForceExpandWidth = true;
        public bool reverseArrangement;
    }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { FixedColumnCount = 1, FixedRowCount }
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;
        public Constraint constraint;
        public int constraintCount = 2;
    }

    /// <summary>Lays children out top-down or left-right from the top-left corner, as the layout groups do.</summary>
    static class Layout
    {
        static IEnumerable<RectTransform> Children(Component c) =>
            c.transform.children.OfType<RectTransform>().Where(r => r.gameObject.activeSelf && !(r.GetComponent<LayoutElement>()?.ignoreLayout ?? false));

        public static float Preferred(RectTransform r, int axis)
        {
            var le = r.GetComponent<LayoutElement>();
            if (le != null && le.isActiveAndEnabled && (axis == 0 ? le.preferredWidth : le.preferredHeight) >= 0) return axis == 0 ? le.preferredWidth : le.preferredHeight;
            var g = r.GetComponent<LayoutGroup>();
            if (g != null && g.isActiveAndEnabled) return GroupSize(g, axis);
            var t = r.GetComponent<Text>();
            if (t != null && t.isActiveAndEnabled) return axis == 0 ? t.preferredWidth : t.preferredHeight;
            return r.rect.size[axis];
        }

        static float GroupSize(LayoutGroup g, int axis)
        {
            var kids = Children(g).ToList();
            float pad = axis == 0 ? g.padding.horizontal : g.padding.vertical;
            if (g is GridLayoutGroup grid)
            {
                int n = kids.Count, cols = Columns(grid, n), rows = cols == 0 ? 0 : (n + cols - 1) / cols;
                int count = axis == 0 ? cols : rows;
                return pad + count * grid.cellSize[axis] + Math.Max(0, count - 1) * grid.spacing[axis];
            }
            var hv = (HorizontalOrVerticalLayoutGroup)g;
            bool along = (g is HorizontalLayoutGroup) == (axis == 0);
            if (!along) return pad + kids.Select(k => Preferred(k, axis)).DefaultIfEmpty(0).Max();
            return pad + kids.Sum(k => Preferred(k, axis)) + Math.Max(0, kids.Count - 1) * hv.spacing;
        }

        static int Columns(GridLayoutGroup g, int n)
        {
            if (g.constraint == GridLayoutGroup.Constraint.FixedColumnCount) return g.constraintCount;
            if (g.constraint == GridLayoutGroup.Constraint.FixedRowCount) return (n + g.constraintCount - 1) / g.constraintCount;
            float w = ((RectTransform)g.transform).rect.width - g.padding.horizontal;
            return Math.Max(1, Math.Min(n, (int)((w + g.spacing.x) / (g.cellSize.x + g.spacing.x))));
        }

        public static void Arrange(LayoutGroup g)
        {
            var kids = Children(g).ToList();
            if (g is GridLayoutGroup grid)
            {
                int cols = Columns(grid, kids.Count);
                for (int i = 0; i < kids.Count; i++)
                {
                    int col = i % cols, row = i / cols;
                    kids[i].SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, g.padding.left + col * (grid.cellSize.x + grid.spacing.x), grid.cellSize.x);
                    kids[i].SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, g.padding.top + row * (grid.cellSize.y + grid.spacing.y), grid.cellSize.y);
                }
                return;
            }
            var hv = (HorizontalOrVerticalLayoutGroup)g;
            bool horizontal = g is HorizontalLayoutGroup;
            if (hv.reverseArrangement) kids.Reverse();
            float pos = horizontal ? g.padding.left : g.padding.top;
            foreach (var k in kids)
            {
                float w = Preferred(k, 0), h = Preferred(k, 1);
                if (horizontal)
                {
                    k.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, pos, w);
                    k.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, g.padding.top, h);
                    pos += w + hv.spacing;
                }
                else
                {
                    k.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, pos, h);
                    k.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, g.padding.left, w);
                    pos += h + hv.spacing;
                }
            }
        }

        public static void Fit(ContentSizeFitter f)
        {
            var r = f.transform as RectTransform;
            if (r == null) return;
            if (f.horizontalFit == ContentSizeFitter.FitMode.PreferredSize) r.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Preferred(r, 0));
            if (f.verticalFit == ContentSizeFitter.FitMode.PreferredSize) r.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Preferred(r, 1));
        }
    }
}

namespace UnityEngine
{
    /// <summary>Screen points map to world points with the screen's centre at the origin (as Pointer sends them).</summary>
    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // cam is not used and the result is always true; Unity casts the point through the
            // camera (none for an overlay canvas) and returns false when it misses the rectangle's
            // plane.
            localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x - Screen.width / 2f, screenPoint.y - Screen.height / 2f, 0));
            return true;
        }
    }

    /// <summary>Draws nothing: the boxes that OnGUI asked for in the last frame are recorded.</summary>
    public static class GUI
    {
        public static List<string> Drawn { get; } = new List<string>();
        public static void Box(Rect position, string text) => Drawn.Add(text);
    }

}
