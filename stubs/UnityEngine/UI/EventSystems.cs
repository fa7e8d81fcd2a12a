// Stand-in for the Unity engine: the UI event system (EventSystem and its raycast, pointer events, handler interfaces, EventTrigger).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left }
        public Vector2 position;
        public InputButton button;
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public int depth, sortingOrder;
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();
        private static EventSystem madeOnDemand;

        static EventSystem() { Engine.OnReset += () => { systems.Clear(); madeOnDemand = null; }; }

        /// <summary>The first enabled EventSystem; if the scenes hold none, one is made on demand (kept across scene
        /// loads, and dropped once a scene brings its own).</summary>
        public static EventSystem current
        {
            get
            {
                systems.RemoveAll(s => !s);
                if (systems.Count == 0)
                {
                    var go = new GameObject("EventSystem");
                    DontDestroyOnLoad(go);
                    madeOnDemand = go.AddComponent<EventSystem>();
                    if (!systems.Contains(madeOnDemand)) systems.Add(madeOnDemand);
                }
                return systems[0];
            }
            set { systems.Remove(value); systems.Insert(0, value); }
        }

        private void OnEnable()
        {
            if (madeOnDemand && madeOnDemand != this) { systems.RemoveAll(s => s == madeOnDemand); Destroy(madeOnDemand.gameObject); madeOnDemand = null; }
            if (!systems.Contains(this)) systems.Add(this);
        }
        private void OnDisable() { systems.Remove(this); }

        // Screen convention of this stand-in: UI is laid out in screen pixels (origin bottom-left, as touch and mouse
        // positions). A Canvas root sits at (0,0) with scale 1; a RectTransform's world position is its pivot point in
        // pixels (its centre with the default pivot) and sizeDelta x lossyScale its size, so its rectangle starts at
        // position - pivot x size. Anchors are not applied: a scene builder places UI objects by localPosition.
        internal static Rect ScreenRect(Transform t)
        {
            Vector3 p = t.position;
            var rt = t as RectTransform;
            if (rt == null) return new Rect(p.x, p.y, 0f, 0f);
            Vector3 s = rt.lossyScale;
            float w = rt.sizeDelta.x * Mathf.Abs(s.x), h = rt.sizeDelta.y * Mathf.Abs(s.y);
            return new Rect(p.x - rt.pivot.x * w, p.y - rt.pivot.y * h, w, h);
        }

        /// <summary>Every active raycast-target Graphic under a Canvas whose rectangle holds eventData.position, topmost
        /// first (higher canvas sortingOrder, then later in hierarchy order); CanvasGroups with blocksRaycasts off hide theirs.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var order = new Dictionary<Transform, int>();
            foreach (GameObject go in Engine.LiveObjects()) if (go.transform.parent == null) Number(go.transform, order);
            var hits = new List<RaycastResult>();
            foreach (Component c in Engine.components.ToArray())
            {
                var g = c as Graphic;
                if (g == null || !g.raycastTarget || !g.isActiveAndEnabled || !ScreenRect(g.transform).Contains(eventData.position)) continue;
                bool underCanvas = false, sortingFixed = false, blocked = false;
                int sorting = 0;
                for (Transform t = g.transform; t != null && !blocked; t = t.parent)
                {
                    CanvasGroup group = t.GetComponent<CanvasGroup>();
                    if (group != null && group.enabled && !group.blocksRaycasts) blocked = true;
                    Canvas canvas = t.GetComponent<Canvas>();
                    if (canvas == null || !canvas.enabled || sortingFixed) continue;
                    underCanvas = true;
                    sorting = canvas.sortingOrder;
                    sortingFixed = canvas.overrideSorting;
                }
                if (!underCanvas || blocked) continue;
                hits.Add(new RaycastResult { gameObject = g.gameObject, depth = order[g.transform], sortingOrder = sorting });
            }
            hits.Sort((a, b) => a.sortingOrder != b.sortingOrder ? b.sortingOrder.CompareTo(a.sortingOrder) : b.depth.CompareTo(a.depth));
            raycastResults.AddRange(hits);
        }

        private static void Number(Transform t, Dictionary<Transform, int> order)
        {
            order[t] = order.Count;
            foreach (Transform child in t.children) Number(child, order);
        }
    }

    public enum EventTriggerType { PointerDown = 2, PointerUp = 3, PointerClick = 4 }

    /// <summary>Calls its entries of the event's type when its object gets a pointer event.</summary>
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] private List<Entry> m_Delegates;

        public List<Entry> triggers { get { return m_Delegates ?? (m_Delegates = new List<Entry>()); } set { m_Delegates = value; } }

        private void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry e in triggers.ToArray()) if (e.eventID == id && e.callback != null) e.callback.Invoke(eventData);
        }

        public virtual void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
        public virtual void OnPointerUp(PointerEventData eventData) { Execute(EventTriggerType.PointerUp, eventData); }
        public virtual void OnPointerClick(PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }
    }
}
