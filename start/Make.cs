using System;
using System.Reflection;
using UnityEngine;

namespace Start
{
    /// <summary>
    /// Makes scene objects as a scene file holds them: named objects, their components and the
    /// inspector references between them.
    /// </summary>
    public static class Make
    {
        public static GameObject Object(string name, Transform parent = null, bool ui = false)
        {
            var go = new GameObject(name);
            if (ui) go.AddComponent<RectTransform>();
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        public static T Add<T>(string name, Transform parent = null) where T : Component
        {
            bool ui = parent != null && parent is RectTransform;
            return Object(name, parent, ui).AddComponent<T>();
        }

        /// <summary>A UI object placed in screen pixels: its centre at (x, y), its size w by h.</summary>
        public static T Ui<T>(string name, Transform parent, float x = 0, float y = 0, float w = 100, float h = 100) where T : Component
        {
            GameObject go = Object(name, parent, true);
            var rect = (RectTransform)go.transform;
            rect.localPosition = new Vector3(x, y, 0);
            rect.sizeDelta = new Vector2(w, h);
            return typeof(T) == typeof(RectTransform) ? (T)(Component)rect : go.AddComponent<T>();
        }

        /// <summary>An asset: never runs, only instantiated.</summary>
        public static GameObject Prefab(string name)
        {
            return Engine.Prefab(new GameObject(name));
        }

        /// <summary>
        /// Gives each empty reference field of a script (a component or an object) an object of its
        /// own under the script's object, named after the field, and does the same for the scripts it
        /// makes, as the scene's inspector wiring would.
        /// </summary>
        public static T Wire<T>(T script, int depth = 3) where T : Component
        {
            for (Type t = script.GetType(); t != null && t.Assembly != typeof(Component).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsNotSerialized || f.IsInitOnly) continue;
                    var current = f.GetValue(script) as UnityEngine.Object;
                    if (current != null) continue;
                    Type ft = f.FieldType;
                    if (ft == typeof(GameObject))
                        f.SetValue(script, Object(f.Name, script.transform, script.transform is RectTransform));
                    else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && ft != typeof(Transform) && ft != typeof(RectTransform))
                    {
                        Component made = Object(f.Name, script.transform, script.transform is RectTransform).AddComponent(ft);
                        f.SetValue(script, made);
                        if (depth > 0) Wire(made, depth - 1);
                    }
                    else if (ft == typeof(Transform) || ft == typeof(RectTransform))
                        f.SetValue(script, Object(f.Name, script.transform, script.transform is RectTransform || ft == typeof(RectTransform)).transform);
                }
            }
            return script;
        }
    }
}
