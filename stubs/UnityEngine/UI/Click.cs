// Stand-in for the Unity engine: a tap on a UI object, as the event system hands it to the object's handlers (stand-in only).
using System;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static partial class Engine
    {
        /// <summary>Host input: a tap on a UI object. Pointer down, up and click each go to the nearest object from the
        /// target up through its parents that has a handler for them, to every active handler there (ExecuteHierarchy).</summary>
        public static void Click(GameObject target)
        {
            if (target == null || !target.activeInHierarchy)
            {
                Debug.LogWarning("Click ignored: " + (target == null ? "no object" : target.name + " is not active"));
                return;
            }
            var data = new PointerEventData(EventSystem.current) { position = EventSystem.ScreenRect(target.transform).center };
            ExecuteHierarchy<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            ExecuteHierarchy<IPointerUpHandler>(target, h => h.OnPointerUp(data));
            ExecuteHierarchy<IPointerClickHandler>(target, h => h.OnPointerClick(data));
        }

        private static GameObject ExecuteHierarchy<T>(GameObject target, Action<T> call) where T : class
        {
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                bool handled = false;
                foreach (Component c in t.gameObject.GetComponents<Component>())
                {
                    if (!(c is T handler) || (c is Behaviour b && !b.isActiveAndEnabled)) continue;
                    handled = true;
                    Guard(() => call(handler));
                }
                if (handled) return t.gameObject;
            }
            return null;
        }
    }
}
