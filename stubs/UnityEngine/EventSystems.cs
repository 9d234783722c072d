// Stand-in of the Unity engine (not Unity's code): UnityEngine.EventSystems. There is no raycasting: the
// host (or a test) names the object that a pointer acts on, and Pointer delivers the events to the
// first handler on it or above it, as Unity's event system does.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Selection and pointer events go straight to component methods, with fewer events and checks
    /// than Unity's event system applies, as noted below.
    /// </summary>
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }
        /// <summary>
        /// Enabling makes this the current system and disabling clears it, unlike Unity, where the
        /// first enabled system stays current and disabling it hands over to the next one still
        /// enabled.
        /// </summary>
        internal override void EngineEnable() { current = this; }
        internal override void EngineDisable() { if (current == this) current = null; }
        /// <summary>
        /// Handlers get null here, unlike Unity, which passes them a cached BaseEventData.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, null);
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            var old = currentSelectedGameObject;
            if (old == selected) return;
            currentSelectedGameObject = selected;
            if (old != null) foreach (var h in old.GetComponents<IDeselectHandler>()) h.OnDeselect(pointer);
            if (selected != null) foreach (var h in selected.GetComponents<ISelectHandler>()) h.OnSelect(pointer);
        }
    }

    public abstract class BaseInputModule : UIBehaviour { }
    public class StandaloneInputModule : BaseInputModule { }
    public abstract class BaseRaycaster : UIBehaviour { }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 scrollDelta { get; set; }
        public bool dragging { get; set; }
        public GameObject pointerEnter { get; set; }
        public Camera enterEventCamera { get; set; }
    }

    /// <summary>Delivers pointer events to a named object, in the order Unity's input module sends them.</summary>
    public static class Pointer
    {
        internal static GameObject Over;

        static T Handler<T>(GameObject go) where T : class
        {
            for (var t = go.transform; t != null; t = t.parent)
            {
                var h = t.gameObject.GetComponents<T>().FirstOrDefault(c => ((Behaviour)(object)c).isActiveAndEnabled);
                if (h != null) return h;
            }
            return null;
        }
        static Vector2 ScreenPoint(GameObject go)
        {
            var p = go.transform.position;
            return new Vector2(p.x + Screen.width / 2f, p.y + Screen.height / 2f);
        }
        static PointerEventData Data(GameObject go) => new PointerEventData(EventSystem.current)
        {
            position = ScreenPoint(go), pointerEnter = go
        };

        /// <summary>Press, release and click on the object; false when it is not active in the hierarchy.</summary>
        public static bool Click(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return false;
            var e = Data(go);
            Over = go;
            // Enter and exit go only to the first handler at or above the object, while Unity
            // sends them to each object in the chain above it.
            Handler<IPointerEnterHandler>(go)?.OnPointerEnter(e);
            Input.SetMouseButton(0, true, e.position);
            var down = Handler<IPointerDownHandler>(go);
            down?.OnPointerDown(e);
            var click = Handler<IPointerClickHandler>(go);
            Input.SetMouseButton(0, false, e.position);
            if (go.activeInHierarchy) Handler<IPointerUpHandler>(go)?.OnPointerUp(e);
            if (click != null && ((Behaviour)click).isActiveAndEnabled) click.OnPointerClick(e);
            if (go.activeInHierarchy) Handler<IPointerExitHandler>(go)?.OnPointerExit(e);
            Over = null;
            return true;
        }

        static PointerEventData held;

        /// <summary>Every active handler on the first object at or above go that has one, as Unity's event system sends them.</summary>
        static T[] All<T>(GameObject go) where T : class
        {
            var first = go == null ? null : Handler<T>(go) as Component;
            return first == null ? new T[0] : first.GetComponents<T>().Where(c => ((Behaviour)(object)c).isActiveAndEnabled).ToArray();
        }

        /// <summary>Presses the object and holds it until Release; false when it is not active in the hierarchy.</summary>
        public static bool Press(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return false;
            held = Data(go);
            Over = go;
            Input.SetMouseButton(0, true, held.position);
            foreach (var h in All<IPointerDownHandler>(go)) h.OnPointerDown(held);
            return true;
        }

        /// <summary>Moves the held pointer by (dx, dy) screen pixels in the given number of frames, dragging what it pressed.</summary>
        public static bool Move(float dx, float dy, int steps = 5)
        {
            if (held == null) return false;
            var drag = All<IDragHandler>(held.pointerEnter);
            held.dragging = drag.Length > 0;
            for (int i = 0; i < steps; i++)
            {
                held.delta = new Vector2(dx / steps, dy / steps);
                held.position += held.delta;
                Input.SetMouseButton(0, true, held.position);
                foreach (var h in drag) h.OnDrag(held);
                Player.Frame();
            }
            return true;
        }

        /// <summary>Lets the held pointer go.</summary>
        public static bool Release()
        {
            if (held == null) return false;
            var e = held;
            held = null;
            Input.SetMouseButton(0, false, e.position);
            if (e.pointerEnter.activeInHierarchy) foreach (var h in All<IPointerUpHandler>(e.pointerEnter)) h.OnPointerUp(e);
            e.dragging = false;
            Over = null;
            return true;
        }

        /// <summary>Presses the object, drags by (dx, dy) screen pixels in the given number of frames, and releases.</summary>
        public static bool Drag(GameObject go, float dx, float dy, int steps = 5)
        {
            if (go == null || !go.activeInHierarchy) return false;
            var e = Data(go);
            Over = go;
            Input.SetMouseButton(0, true, e.position);
            Handler<IPointerDownHandler>(go)?.OnPointerDown(e);
            var drag = (Handler<IBeginDragHandler>(go) as Component ?? Handler<IDragHandler>(go) as Component)?.gameObject;
            // Dragging starts at once, with none of the drag threshold that Unity's input module
            // waits for before OnBeginDrag.
            e.dragging = true;
            Handler<IInitializePotentialDragHandler>(go)?.OnInitializePotentialDrag(e);
            foreach (var h in All<IBeginDragHandler>(drag)) h.OnBeginDrag(e);
            var step = new Vector2(dx / steps, dy / steps);
            for (int i = 0; i < steps; i++)
            {
                e.delta = step;
                e.position += step;
                Input.SetMouseButton(0, true, e.position);
                foreach (var h in All<IDragHandler>(drag)) h.OnDrag(e);
                Player.Frame();
            }
            foreach (var h in All<IEndDragHandler>(drag)) h.OnEndDrag(e);
            Input.SetMouseButton(0, false, e.position);
            if (go.activeInHierarchy) Handler<IPointerUpHandler>(go)?.OnPointerUp(e);
            e.dragging = false;
            Over = null;
            return true;
        }
    }
}
