// Stand-in for the Unity engine: coroutines and the yield instructions they wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal string methodName;
        internal bool done;
        private object wait;
        private float until;
        private int frame;

        internal void Stop() { done = true; Engine.coroutines.Remove(this); }

        internal void Wait(object y)
        {
            wait = y;
            frame = Time.frameCount;
            if (y is WaitForSeconds w) until = Time.time + w.seconds;
        }

        internal bool Ready()
        {
            if (wait is WaitForEndOfFrame) return Engine.endOfFrame;
            if (Engine.endOfFrame) return false;
            if (wait is WaitForSeconds) return Time.time >= until;
            if (wait is CustomYieldInstruction c) return !c.keepWaiting;
            if (wait is Coroutine co) return co.done;
            if (wait is AsyncOperation op) return op.isDone;
            return Time.frameCount > frame;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    /// <summary>
    /// This has only isDone and completed. Unity's also gives progress, priority and
    /// allowSceneActivation, so a load cannot be held back here.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal string sceneName;
        internal SceneManagement.LoadSceneMode mode;
        public bool isDone { get; private set; }
        public event Action<AsyncOperation> completed;
        internal void Complete() { isDone = true; completed?.Invoke(this); }
    }
}
