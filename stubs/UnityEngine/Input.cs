// Stand-in for the Unity engine: touch, mouse and key input, fed by the host through Engine.Touch and Engine.Key.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    /// <summary>
    /// Only Escape is defined here, whereas Unity's KeyCode covers the full keyboard, mouse and
    /// joystick set.
    /// </summary>
    public enum KeyCode
    {
        Escape = 27
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static readonly List<Touch> current = new List<Touch>();
        private static readonly Dictionary<int, KeyValuePair<Vector2, bool>> queued = new Dictionary<int, KeyValuePair<Vector2, bool>>();
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        private static readonly Dictionary<KeyCode, bool> queuedKeys = new Dictionary<KeyCode, bool>();
        private static readonly HashSet<int> canceled = new HashSet<int>();

        internal static void Reset() { current.Clear(); queued.Clear(); held.Clear(); down.Clear(); queuedKeys.Clear(); canceled.Clear(); }

        internal static void QueueTouch(int fingerId, Vector2 position, bool pressed) { queued[fingerId] = new KeyValuePair<Vector2, bool>(position, pressed); }
        internal static void QueueKey(KeyCode key, bool pressed) { queuedKeys[key] = pressed; }
        internal static void QueueCancel(int fingerId) { canceled.Add(fingerId); }

        internal static void NextFrame()
        {
            current.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < current.Count; i++) { Touch t = current[i]; t.phase = TouchPhase.Stationary; current[i] = t; }
            foreach (var q in queued)
            {
                int index = current.FindIndex(t => t.fingerId == q.Key);
                if (index < 0)
                {
                    if (q.Value.Value) current.Add(new Touch { fingerId = q.Key, position = q.Value.Key, phase = TouchPhase.Began });
                    continue;
                }
                Touch touch = current[index];
                touch.position = q.Value.Key;
                touch.phase = q.Value.Value ? TouchPhase.Moved : TouchPhase.Ended;
                current[index] = touch;
            }
            queued.Clear();
            for (int i = 0; i < current.Count; i++)
                if (canceled.Contains(current[i].fingerId)) { Touch t = current[i]; t.phase = TouchPhase.Canceled; current[i] = t; }
            canceled.Clear();
            down.Clear();
            foreach (var k in queuedKeys)
            {
                if (k.Value && held.Add(k.Key)) down.Add(k.Key);
                if (!k.Value) held.Remove(k.Key);
            }
            queuedKeys.Clear();
        }

        public static Touch[] touches { get { return current.ToArray(); } }

        /// <summary>
        /// This reads only host-queued touches whose finger id equals the button number, whereas
        /// Unity reads the actual mouse buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button)
        {
            foreach (Touch t in current)
                if (t.fingerId == button && t.phase == TouchPhase.Began) return true;
            return false;
        }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
    }
}
