// Stand-in for the Unity engine: UnityEvent and UnityAction (runtime listeners and inspector-set persistent calls).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A call set in the inspector: a public method of an object, with a fixed argument or the event's own.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;
        public bool hasArgument;

        internal void Invoke(Type[] types, object[] values)
        {
            if (target == null) return;
            MethodInfo method = null;
            object[] args = null;
            foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                if (m.Name != methodName) continue;
                ParameterInfo[] ps = m.GetParameters();
                if (hasArgument)
                {
                    if (ps.Length == 1 && TryArgument(ps[0].ParameterType, out object a)) { method = m; args = new[] { a }; break; }
                }
                else if (ps.Length > 0 && ps.Length == types.Length && Array.TrueForAll(ps, p => p.ParameterType.IsAssignableFrom(types[p.Position]))) { method = m; args = values; break; }
                else if (ps.Length == 0 && method == null) method = m;
            }
            if (method == null) { Debug.LogWarning("UnityEvent: no public method " + methodName + " on " + target.name + " fits the call."); return; }
            try { method.Invoke(target, args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        private bool TryArgument(Type type, out object value)
        {
            value = argument;
            if (argument == null) return !type.IsValueType;
            if (type.IsInstanceOfType(argument)) return true;
            if (!type.IsPrimitive || !(argument is IConvertible)) return false;
            value = Convert.ChangeType(argument, type);
            return true;
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        // Runtime listeners are not serialized: Instantiate copies the field, but the copy still holds the
        // original's owner delegate, so Listeners() sees it is not its own and starts empty.
        [NonSerialized] private List<Delegate> runtimeCalls;
        [NonSerialized] private Func<UnityEventBase> runtimeOwner;

        private List<PersistentCall> Persistent { get { return m_PersistentCalls ?? (m_PersistentCalls = new List<PersistentCall>()); } }

        internal List<Delegate> Listeners()
        {
            if (runtimeCalls == null || runtimeOwner == null || runtimeOwner() != this)
            {
                runtimeCalls = new List<Delegate>();
                runtimeOwner = () => this;
            }
            return runtimeCalls;
        }

        /// <summary>Stand-in only: wires a call as the inspector does; the event's argument is passed if the method takes it.</summary>
        public void AddPersistentListener(Object target, string methodName) { Persistent.Add(new PersistentCall { target = target, methodName = methodName }); }
        /// <summary>Stand-in only: wires a call with a fixed argument (bool, int, float, string or an Object) as the inspector does.</summary>
        public void AddPersistentListener(Object target, string methodName, object argument) { Persistent.Add(new PersistentCall { target = target, methodName = methodName, argument = argument, hasArgument = true }); }

        internal void AddCall(Delegate call) { if (call != null) Listeners().Add(call); }

        /// <summary>Persistent calls first, then runtime listeners, as Unity orders them; exceptions reach the caller.</summary>
        internal Delegate[] InvokePersistent(Type[] types, object[] values)
        {
            foreach (PersistentCall call in Persistent.ToArray()) call.Invoke(types, values);
            return Listeners().ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void Invoke()
        {
            foreach (Delegate d in InvokePersistent(Type.EmptyTypes, null)) ((UnityAction)d)();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in InvokePersistent(new[] { typeof(T0) }, new object[] { arg0 })) ((UnityAction<T0>)d)(arg0);
        }
    }
}
