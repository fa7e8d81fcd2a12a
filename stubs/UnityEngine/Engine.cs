// Stand-in for the Unity engine: the driver that runs Unity's player loop (stand-in only, no Unity counterpart).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Engine
    {
        /// <summary>
        /// Every frame lasts exactly this long in game time, however much real time passes. In
        /// Unity, deltaTime follows the measured time of each frame.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<KeyValuePair<Object, float>> delayedDestroy = new List<KeyValuePair<Object, float>>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        internal static readonly List<SceneData> scenes = new List<SceneData>();
        internal static readonly List<AsyncOperation> sceneOps = new List<AsyncOperation>();
        internal static readonly Dictionary<string, KeyValuePair<string, Action>> builders = new Dictionary<string, KeyValuePair<string, Action>>();
        internal static SceneData sceneBeingBuilt, activeScene, dontDestroyScene;
        internal static bool inFixedStep, endOfFrame;
        private static float fixedAccumulator;
        private static int buildDepth;
        private static readonly List<Component> pendingAwake = new List<Component>();
        private static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methodCache = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        /// <summary>Exceptions thrown by scripts and logged (Debug.LogException), kept here for tests.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>Plug-in stand-ins hook their per-frame work and their reset here.</summary>
        public static event Action OnFrame;
        public static event Action OnFixedStep;
        public static event Action OnReset;

        internal class InvokeEntry { public MonoBehaviour target; public string method; public float at; }

        static Engine() { Reset(); }

        public static void Reset()
        {
            objects.Clear(); components.Clear(); pendingDestroy.Clear(); delayedDestroy.Clear(); coroutines.Clear();
            invokes.Clear(); scenes.Clear(); sceneOps.Clear(); builders.Clear(); pendingAwake.Clear(); Exceptions.Clear();
            buildDepth = 0; fixedAccumulator = 0f; inFixedStep = false; sceneBeingBuilt = null;
            Time.ResetClock();
            activeScene = new SceneData { name = "Untitled", path = "", isLoaded = true };
            scenes.Add(activeScene);
            dontDestroyScene = new SceneData { name = "DontDestroyOnLoad", path = "", isLoaded = true };
            PlayerPrefs.Reload();
            Input.Reset();
            Random.Reset();
            OnReset?.Invoke();
        }

        /// <summary>A folder for saves (Application.persistentDataPath); defaults to EGG_DATA or ./data.</summary>
        public static string DataPath
        {
            get { return Application.dataPathOverride ?? System.IO.Path.GetFullPath(Environment.GetEnvironmentVariable("EGG_DATA") ?? "data"); }
            set { Application.dataPathOverride = value; PlayerPrefs.Reload(); }
        }

        public static void RegisterScene(string name, string path, Action build) { builders[name] = new KeyValuePair<string, Action>(path, build); }

        /// <summary>Runs code as a scene file or prefab is read: Awake and OnEnable wait until it is done.</summary>
        public static void Build(Action build)
        {
            buildDepth++;
            try { build(); }
            finally
            {
                if (--buildDepth == 0)
                {
                    var list = pendingAwake.ToArray();
                    pendingAwake.Clear();
                    foreach (Component c in list) if (!c.destroyed && c.gameObject.activeInHierarchy) Wake(c);
                }
            }
        }

        /// <summary>Marks a GameObject as an asset (a prefab): it never runs, but can be instantiated.</summary>
        public static GameObject Prefab(GameObject go) { go.isAsset = true; go.sceneData = null; return go; }

        /// <summary>Host input: a finger goes down (or moves) at a screen position, or lifts; seen from the next frame.</summary>
        public static void Touch(int fingerId, Vector2 position, bool pressed) { Input.QueueTouch(fingerId, position, pressed); }

        /// <summary>Host input: the system cancels a finger's touch; seen from the next frame.</summary>
        public static void CancelTouch(int fingerId) { Input.QueueCancel(fingerId); }

        /// <summary>Host input: a key goes down or up; seen from the next frame.</summary>
        public static void Key(KeyCode key, bool pressed) { Input.QueueKey(key, pressed); }

        public static void Step(int frames = 1) { for (int i = 0; i < frames; i++) Frame(); }
        public static void Run(float seconds) { Step((int)Math.Ceiling(seconds / FrameTime - 1e-3)); }

        private static void Frame()
        {
            Time.Advance(FrameTime);
            ProcessSceneOps();
            foreach (Component c in components.ToArray())
                if (!c.started && c.awoken && c is MonoBehaviour mb && mb.isActiveAndEnabled) { c.started = true; Call(c, "Start"); }
            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.fixedTime += Time.fixedDeltaTime;
                inFixedStep = true;
                try { Broadcast("FixedUpdate"); OnFixedStep?.Invoke(); }
                finally { inFixedStep = false; }
            }
            Input.NextFrame();
            Broadcast("Update");
            RunInvokes();
            RunCoroutines();
            foreach (Component c in components.ToArray()) if (!c.destroyed && c is Behaviour b && b.isActiveAndEnabled) Guard(c.EngineUpdate);
            OnFrame?.Invoke();
            Broadcast("LateUpdate");
            endOfFrame = true;
            RunCoroutines();
            endOfFrame = false;
            for (int i = delayedDestroy.Count - 1; i >= 0; i--)
                if (delayedDestroy[i].Value <= Time.time) { Object.Destroy(delayedDestroy[i].Key); delayedDestroy.RemoveAt(i); }
            FlushDestroy();
        }

        internal static void FlushDestroy()
        {
            while (pendingDestroy.Count > 0)
            {
                var list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in list) if (!o.destroyed) DestroyNow(o);
            }
        }

        private static void Broadcast(string message)
        {
            foreach (Component c in components.ToArray())
                if (c.started && c is MonoBehaviour mb && mb.isActiveAndEnabled) Call(c, message);
        }

        internal static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { LogException(e); }
        }

        internal static void LogException(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Debug.LogException(e);
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = new KeyValuePair<Type, string>(type, name);
            MethodInfo m;
            if (methodCache.TryGetValue(key, out m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (candidate.Name == name && candidate.GetParameters().Length <= 1) { m = candidate; break; }
            return methodCache[key] = m;
        }

        /// <summary>Calls a Unity message (Awake, Update, OnTriggerEnter2D, ...) on a script if it has one.</summary>
        public static void Call(Component c, string message, object arg = null)
        {
            if (!(c is MonoBehaviour)) return;
            MethodInfo m = FindMethod(c.GetType(), message);
            if (m == null) return;
            try
            {
                object result = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (result is IEnumerator routine && c.gameObject.activeInHierarchy) StartCoroutine((MonoBehaviour)c, routine, null);
            }
            catch (Exception e) { LogException(e); }
        }

        internal static void ComponentAdded(Component c)
        {
            components.Add(c);
            if (buildDepth > 0) pendingAwake.Add(c);
            else if (c.gameObject.activeInHierarchy) Wake(c);
        }

        private static void Wake(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Call(c, "Awake");
            }
            if (!c.destroyed && c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy) Call(c, "OnEnable");
        }

        internal static void EnabledChanged(Behaviour b, bool enabled)
        {
            if (!b.awoken) { if (enabled && buildDepth == 0) Wake(b); return; }
            Call(b, enabled ? "OnEnable" : "OnDisable");
        }

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
            {
                GameObject g = t.gameObject;
                if (nowActive != g.activeInHierarchy) continue;
                foreach (Component c in g.components.ToArray())
                {
                    if (c.destroyed) continue;
                    if (nowActive)
                    {
                        if (!c.awoken) { if (buildDepth == 0) Wake(c); }
                        else if (c is Behaviour b && b.enabled) Call(c, "OnEnable");
                    }
                    else if (c.awoken)
                    {
                        if (c is Behaviour b && b.enabled) Call(c, "OnDisable");
                        if (c is MonoBehaviour mb) StopCoroutines(mb, co => true);
                    }
                }
            }
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            foreach (GameObject go in objects.ToArray()) if (!go.destroyed) yield return go;
        }

        internal static void DestroyLater(Object obj, float t) { delayedDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                var all = go.GetComponentsInChildren<Transform>(true);
                foreach (Transform t in all)
                    foreach (Component c in t.gameObject.components.ToArray())
                        if (c.awoken && c is Behaviour b && b.enabled && t.gameObject.activeInHierarchy) Call(c, "OnDisable");
                foreach (Transform t in all)
                    foreach (Component c in t.gameObject.components.ToArray()) RemoveComponent(c);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                foreach (Transform t in all) { t.gameObject.destroyed = true; objects.Remove(t.gameObject); }
            }
            else if (obj is Component c)
            {
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                if (c.awoken && c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy) Call(c, "OnDisable");
                RemoveComponent(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        private static void RemoveComponent(Component c)
        {
            if (c.destroyed) return;
            if (c.awoken) Call(c, "OnDestroy");
            if (c is MonoBehaviour mb) { StopCoroutines(mb, co => true); invokes.RemoveAll(i => i.target == mb); }
            Guard(c.EngineRemoved);
            c.destroyed = true;
            components.Remove(c);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            var co = new Coroutine { owner = owner, methodName = methodName };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in coroutines.ToArray()) if (co.owner == (object)owner && match(co)) co.Stop();
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
                if (!co.done && co.Ready()) Advance(co);
        }

        private static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { LogException(e); co.Stop(); return; }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { co.Stop(); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.Wait(y);
                return;
            }
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (e.at > Time.time || !invokes.Contains(e)) continue;
                invokes.Remove(e);
                if (e.target && e.target.gameObject.activeInHierarchy)
                {
                    MethodInfo m = FindMethod(e.target.GetType(), e.method);
                    if (m != null) Guard(() => m.Invoke(e.target, null));
                    else Debug.LogError("Trying to Invoke method: " + e.target.GetType().Name + "." + e.method + " couldn't be called.");
                }
            }
        }

        // ---- scenes ----

        internal static AsyncOperation QueueSceneLoad(string name, LoadSceneMode mode)
        {
            KeyValuePair<string, Action> builder;
            if (!builders.TryGetValue(name, out builder))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation { sceneName = name, mode = mode };
            sceneOps.Add(op);
            return op;
        }

        private static void ProcessSceneOps()
        {
            foreach (AsyncOperation op in sceneOps.ToArray())
            {
                // Every queued load finishes whole at the start of the next frame. A Unity async
                // load may span several frames and report partial progress first.
                sceneOps.Remove(op);
                LoadSceneNow(op.sceneName, op.mode);
                op.Complete();
            }
        }

        internal static SceneData LoadSceneNow(string name, LoadSceneMode mode)
        {
            KeyValuePair<string, Action> builder = builders[name];
            if (mode == LoadSceneMode.Single)
            {
                // dontDestroyScene is never added to scenes, so objects moved there survive a
                // Single load, as in Unity.
                foreach (SceneData s in scenes.ToArray()) UnloadNow(s);
                FlushDestroy();
            }
            var data = new SceneData { name = name, path = builder.Key };
            scenes.Add(data);
            if (mode == LoadSceneMode.Single || !activeScene.isLoaded) activeScene = data;
            SceneData previous = sceneBeingBuilt;
            sceneBeingBuilt = data;
            try { Build(() => { Guard(builder.Value); data.isLoaded = true; sceneBeingBuilt = previous; }); }
            finally { sceneBeingBuilt = previous; }
            return data;
        }

        internal static void UnloadNow(SceneData data)
        {
            if (!scenes.Remove(data)) return;
            data.isLoaded = false;
            // As Unity's UnloadScene, the scene's objects are destroyed at once, not at the end of the frame.
            foreach (GameObject go in LiveObjects())
                if (go.transform.parent == null && go.sceneData == data && !go.destroyed) DestroyNow(go);
            if (activeScene == data) activeScene = scenes.Count > 0 ? scenes[0] : new SceneData { name = "Untitled", isLoaded = true };
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return original.CloneShallow();
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = null;
            SceneData previous = sceneBeingBuilt;
            sceneBeingBuilt = activeScene;
            try
            {
                Build(() =>
                {
                    copy = CloneTree(source, map);
                    foreach (var pair in new List<KeyValuePair<object, object>>(map))
                        if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
                    sceneBeingBuilt = previous;
                    copy.name = source.name + "(Clone)";
                    if (place) { copy.transform.position = position; copy.transform.rotation = rotation; }
                });
            }
            finally { sceneBeingBuilt = previous; }
            return original is GameObject ? copy : (Object)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, source.transform is RectTransform) { tag = source.tag, layer = source.layer, hideFlags = source.hideFlags };
            go.SetActiveSilently(source.activeSelf);
            map[source] = go;
            map[source.transform] = go.transform;
            CopyFields(source.transform, go.transform, map);
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.gameObject = go;
                go.components.Add(clone);
                map[c] = clone;
                if (c is Behaviour b) ((Behaviour)clone).SetEnabledSilently(b.enabled);
                ComponentAdded(clone);
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.SetParent(go.transform, false);
            }
            return go;
        }

        /// <summary>As Unity's serializer does, serialized fields of a new script are never null: strings, lists, arrays and serializable classes are created.</summary>
        internal static void InitSerialized(object target, int depth)
        {
            // Nested objects stop being created sooner here than in Unity, whose serializer's
            // depth limit is 10.
            if (depth > 7) return;
            for (Type t = target.GetType(); t != null && !IsEngineType(t) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f) || f.GetValue(target) != null) continue;
                    Type ft = f.FieldType;
                    object value = null;
                    if (ft == typeof(string)) value = "";
                    else if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType) value = Activator.CreateInstance(ft);
                    else if (ft.IsClass && !ft.IsAbstract && !typeof(Object).IsAssignableFrom(ft) && (ft.IsSerializable || IsEngineType(ft)) && ft.GetConstructor(Type.EmptyTypes) != null)
                    {
                        value = Activator.CreateInstance(ft);
                        InitSerialized(value, depth + 1);
                    }
                    if (value != null) f.SetValue(target, value);
                }
        }

        private static bool IsEngineType(Type t) { return t.Assembly == typeof(Engine).Assembly; }

        private static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engine = IsEngineType(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!engine && !IsSerialized(f)) continue;
                    if (t == typeof(Transform) && f.Name == "children") continue;
                    if (t == typeof(Transform) && f.Name == "_parent") continue;
                    f.SetValue(to, DeepCopy(f.GetValue(from), map));
                }
            }
        }

        private static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
            Type t = f.FieldType;
            return !typeof(Delegate).IsAssignableFrom(t) && !t.IsInterface && !t.IsPointer && (!t.IsGenericType || t.GetGenericTypeDefinition() == typeof(List<>));
        }

        private static object DeepCopy(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value is Enum || value is Delegate) return value;
            object mapped;
            if (value is Object uo) return map.TryGetValue(uo, out mapped) ? mapped : value;
            Type t = value.GetType();
            if (value is Array array)
            {
                var copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(DeepCopy(array.GetValue(i), map), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) list.Add(DeepCopy(item, map));
                return list;
            }
            if (t.IsValueType && IsEngineType(t)) return value;
            // Here an object of a user class that is not marked Serializable is shared by
            // reference between the original and the clone. Unity does not serialize such a field,
            // so its clone keeps the value its own initializer gives.
            if (!IsEngineType(t) && !t.IsSerializable) return value;
            if (typeof(IEnumerable).IsAssignableFrom(t)) return value;
            object result = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(result, DeepCopy(f.GetValue(value), map));
            return result;
        }
    }
}
