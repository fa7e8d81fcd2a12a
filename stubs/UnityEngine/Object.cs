// Stand-in for the Unity engine: the base of every engine object, with Unity's null and destroy rules.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1 }

    public class Object
    {
        private string _name = "";
        internal bool destroyed;
        internal bool destroyPending;

        public virtual string name { get { return _name; } set { _name = value; } }
        public HideFlags hideFlags { get; set; }

        internal Object CloneShallow() { var o = (Object)MemberwiseClone(); o.destroyed = o.destroyPending = false; return o; }

        /// <summary>
        /// Two live objects can share an ID here, while Unity gives each object its own.
        /// </summary>
        public int GetInstanceID() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !this; }
        public override int GetHashCode() { return GetInstanceID(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj)) return;
            if (t > 0f) { Engine.DestroyLater(obj, t); return; }
            if (obj.destroyPending) return;
            obj.destroyPending = true;
            Engine.pendingDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Engine.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // A child moves its whole root hierarchy here, while Unity ignores a child and only
            // warns.
            if (go != null) go.transform.root.gameObject.sceneData = Engine.dontDestroyScene;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, false, Vector3.zero, Quaternion.identity); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Engine.Clone(original, true, position, rotation); }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (T t in FindObjectsOfType<T>()) return t;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var result = new List<T>();
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                // For Object this yields only GameObjects, while Unity also returns components.
                if (typeof(T) == typeof(GameObject) || typeof(T) == typeof(Object)) { result.Add(go as T); continue; }
                foreach (Component c in go.components)
                    if (c is T t && !c.destroyed && (!(c is Behaviour b) || b.enabled)) result.Add(t);
            }
            return result.ToArray();
        }
    }
}
