// Stand-in for UnityEngine.EventSystems: pointer and drag handlers, PointerEventData, the EventSystem's raycast over
// the active raycast-target graphics (front-most first, skipping those under a CanvasGroup that does not block).
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnRectTransformDimensionsChange() { }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; internal set; }
        /// <summary>
        /// Always null in this stub. Unity gives the camera of the raycaster that took the press,
        /// and null only for a screen-space overlay canvas.
        /// </summary>
        public Camera pressEventCamera => null;
        public GameObject pointerDrag { get; internal set; }
    }

    public struct RaycastResult
    {
        internal GameObject hit;
        public GameObject gameObject => hit;
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

        // Graphics under the point, in the order they are drawn reversed: the front-most first. A point off the
        // screen hits nothing.
        internal static IEnumerable<GameObject> Hits(IEnumerable<GameObject> objects, Vector2 point) =>
            !new Rect(0, 0, Screen.width, Screen.height).Contains(point) ? Enumerable.Empty<GameObject>() :
            objects.Where(g => g.activeInHierarchy && g.components.OfType<Graphic>().Any(x => x.enabledValue && x.raycastTarget)
                               && Reachable(g) && g.transform is RectTransform rt && rt.ContainsScreenPoint(point))
                   .Reverse();

        static bool Reachable(GameObject g)
        {
            // Walks every ancestor. Unity's raycast stops climbing at a CanvasGroup with
            // ignoreParentGroups set, which this stub does not check.
            for (Transform t = g.transform; t != null; t = t.parent)
                foreach (CanvasGroup cg in t.gameObject.components.OfType<CanvasGroup>())
                    if (cg.enabledValue && !cg.blocksRaycastsValue) return false;
            return true;
        }
    }

    public enum EventTriggerType { PointerDown = 2, PointerUp = 3 }

    // The scene's calls on pointer events of an object (the scene adds its entries).
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public class TriggerEvent : UnityEngine.Events.UnityEvent<BaseEventData> { }

        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        /// <summary>
        /// Only pointer down and pointer up reach here, so entries for any other event type never
        /// fire. Unity's EventTrigger also fires entries for enter, exit, drag, drop and the other
        /// event types.
        /// </summary>
        void Fire(EventTriggerType id, BaseEventData data)
        {
            foreach (Entry e in triggers.Where(t => t.eventID == id)) e.callback.Invoke(data);
        }

        public virtual void OnPointerDown(PointerEventData eventData) => Fire(EventTriggerType.PointerDown, eventData);
        public virtual void OnPointerUp(PointerEventData eventData) => Fire(EventTriggerType.PointerUp, eventData);
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem currentValue;

        public static EventSystem current
        {
            get => currentValue != null ? currentValue : null;
            internal set => currentValue = value;
        }

        void OnEnable()
        {
            if (current == null) current = this;
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (GameObject g in BaseRaycaster.Hits(StandIn.Engine.SceneObjects(), eventData.position))
                raycastResults.Add(new RaycastResult { hit = g });
        }

        // Selecting an object moves the input focus to its InputField, or drops it.
        public void SetSelectedGameObject(GameObject selected) =>
            InputField.focused = selected != null ? selected.GetComponent<InputField>() : null;
    }
}
