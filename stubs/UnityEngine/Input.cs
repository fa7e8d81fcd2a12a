// Stand-in for the Unity engine: touch, mouse and key input, fed by the host through Engine.Touch and Engine.Key.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static class Input
    {
        private static readonly List<Touch> current = new List<Touch>();
        private static readonly Dictionary<int, KeyValuePair<Vector2, bool>> queued = new Dictionary<int, KeyValuePair<Vector2, bool>>();
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        private static readonly Dictionary<KeyCode, bool> queuedKeys = new Dictionary<KeyCode, bool>();

        internal static void Reset() { current.Clear(); queued.Clear(); held.Clear(); down.Clear(); up.Clear(); queuedKeys.Clear(); }

        internal static void QueueTouch(int fingerId, Vector2 position, bool pressed) { queued[fingerId] = new KeyValuePair<Vector2, bool>(position, pressed); }
        internal static void QueueKey(KeyCode key, bool pressed) { queuedKeys[key] = pressed; }

        internal static void NextFrame()
        {
            current.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < current.Count; i++) { Touch t = current[i]; t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; current[i] = t; }
            foreach (var q in queued)
            {
                int index = current.FindIndex(t => t.fingerId == q.Key);
                if (index < 0)
                {
                    if (q.Value.Value) current.Add(new Touch { fingerId = q.Key, position = q.Value.Key, phase = TouchPhase.Began, tapCount = 1 });
                    continue;
                }
                Touch touch = current[index];
                touch.deltaPosition = q.Value.Key - touch.position;
                touch.position = q.Value.Key;
                touch.phase = q.Value.Value ? TouchPhase.Moved : TouchPhase.Ended;
                current[index] = touch;
            }
            queued.Clear();
            down.Clear(); up.Clear();
            foreach (var k in queuedKeys)
            {
                if (k.Value && held.Add(k.Key)) down.Add(k.Key);
                if (!k.Value && held.Remove(k.Key)) up.Add(k.Key);
            }
            queuedKeys.Clear();
        }

        public static Touch[] touches { get { return current.ToArray(); } }
        public static int touchCount { get { return current.Count; } }
        public static Touch GetTouch(int index) { return current[index]; }
        public static bool touchSupported { get { return true; } }
        public static bool multiTouchEnabled { get; set; } = true;

        private static bool Finger(int button, TouchPhase? phase)
        {
            foreach (Touch t in current)
                if (t.fingerId == button && (phase == null ? t.phase != TouchPhase.Ended : t.phase == phase)) return true;
            return false;
        }

        public static bool GetMouseButton(int button) { return Finger(button, null); }
        public static bool GetMouseButtonDown(int button) { return Finger(button, TouchPhase.Began); }
        public static bool GetMouseButtonUp(int button) { return Finger(button, TouchPhase.Ended); }
        public static Vector3 mousePosition { get { foreach (Touch t in current) if (t.fingerId == 0) return t.position; return Vector3.zero; } }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool anyKey { get { return held.Count > 0 || current.Count > 0; } }
        public static bool anyKeyDown { get { return down.Count > 0 || Finger(0, TouchPhase.Began); } }
    }
}
