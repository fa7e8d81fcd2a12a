// Stand-in for the Unity engine: GameObject, its components, activation and messages.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal SceneData sceneData;
        internal bool isAsset;
        private bool _activeSelf = true;
        private Transform _transform;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool rect)
        {
            this.name = name;
            sceneData = Engine.sceneBeingBuilt ?? Engine.activeScene;
            _transform = rect ? new RectTransform() : new Transform();
            _transform.gameObject = this;
            components.Add(_transform);
            Engine.objects.Add(this);
        }

        public Transform transform { get { return _transform; } }
        public bool activeSelf { get { return _activeSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if (!_activeSelf || isAsset || destroyed) return false;
                Transform p = _transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }
        public Scene scene { get { return new Scene(transform.root.gameObject.sceneData); } }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (was != activeInHierarchy) Engine.ActivationChanged(this, !was);
        }

        internal void SetActiveSilently(bool value) { _activeSelf = value; }

        /// <summary>
        /// An undefined tag just makes this return false, whereas Unity also logs an error that the
        /// tag is not defined.
        /// </summary>
        public bool CompareTag(string t) { return tag == t; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                if (_transform is RectTransform) return _transform;
                var rt = new RectTransform { gameObject = this };
                _transform.ReplaceWith(rt);
                components[components.IndexOf(_transform)] = rt;
                _transform = rt;
                return rt;
            }
            foreach (object a in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                var rc = (RequireComponent)a;
                foreach (Type t in new[] { rc.m_Type0, rc.m_Type1 })
                    if (t != null && !t.IsAbstract && GetComponent(t) == null) AddComponent(t);
            }
            // A second instance of a type marked DisallowMultipleComponent is still created and
            // added here, whereas Unity refuses to add it, warns, and returns null.
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            c.name = name;
            components.Add(c);
            // A new script's fields are created here; a clone's are copied from its source.
            if (c is MonoBehaviour) Engine.InitSerialized(c, 0);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() { var l = new List<T>(); Collect(this, l, false, true); return l.ToArray(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { var l = GetComponentsInChildren<T>(includeInactive); return l.Length > 0 ? l[0] : default(T); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { var l = new List<T>(); GetComponentsInChildren(includeInactive, l); return l.ToArray(); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { result.Clear(); Collect(this, result, true, includeInactive); }
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                T c = t.gameObject.GetComponent<T>();
                if (c != null && !c.Equals(null)) return c;
            }
            return default(T);
        }

        private static void Collect<T>(GameObject go, List<T> list, bool children, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.components) if (!c.destroyed && c is T t) list.Add(t);
            if (children) foreach (Transform child in go.transform.children.ToArray()) Collect(child.gameObject, list, true, includeInactive);
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (name.Contains("/")) { if (go.transform.parent == null && go.transform.Find(name) is Transform t) return t.gameObject; }
                else if (go.name == name) return go;
            }
            return null;
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool found = false;
            foreach (Component c in components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || c.destroyed) continue;
                MethodInfo m = Engine.FindMethod(c.GetType(), methodName);
                if (m == null) continue;
                found = true;
                ParameterInfo[] ps = m.GetParameters();
                try { m.Invoke(c, ps.Length == 0 ? null : new[] { value }); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
            if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
        }
    }
}
