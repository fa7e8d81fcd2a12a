// Stand-in for the DOTween plug-in: tweens and tweeners, run each frame on the engine loop by the tween manager.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    /// <summary>
    /// Tweens register with the manager when they are created. On each engine frame the manager
    /// advances every live, playing tween by the frame time through Goto. Goto starts the tween
    /// once its delay has passed, works out the loop and position, renders the value, fires the
    /// callbacks and kills the tween once it is done. Killed tweens are dropped from the list at
    /// the end of the frame, and Kill finds tweens by their target.
    /// </summary>
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType { Restart, Yoyo, Incremental }

    public abstract class Tween
    {
        internal object target;
        internal UnityEngine.Object owner; // the object a shortcut changes: a tween whose owner or target is destroyed dies
        internal float duration, delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease;
        internal bool independentUpdate;
        internal bool active = true, playing = true, started, complete;
        internal double elapsed;
        internal TweenCallback onStart, onUpdate, onComplete;

        internal Tween(Ease ease, float duration)
        {
            this.ease = ease;
            this.duration = Math.Max(0f, duration);
            TweenManager.Add(this);
        }

        internal abstract void Startup();
        /// Sets the value for a position (0..duration, already mirrored for a Yoyo loop) in loop number `loop`.
        internal abstract void Render(float position, int loop);

        internal bool Backward(int loop) { return loopType == LoopType.Yoyo && loop % 2 == 1; }
        internal double FullDuration { get { return delay + (double)duration * Math.Max(1, loops); } }
        internal bool TargetGone
        {
            get { return (target is UnityEngine.Object t && !t) || (!ReferenceEquals(owner, null) && !owner); }
        }

        /// Moves the tween to `time` seconds after its creation (delay included), firing its callbacks.
        internal void Goto(double time)
        {
            elapsed = time;
            if (!started)
            {
                if (time < delay - 1e-6) return;
                started = true;
                try { Startup(); }
                catch (Exception e) { TweenManager.Log(e); DoKill(); return; }
                TweenManager.Fire(onStart);
                if (!active) return;
            }
            double t = Math.Max(0.0, time - delay);
            bool done = loops >= 0 && (duration <= 0f || t >= (double)duration * loops - 1e-6);
            int loop = done ? loops - 1 : duration <= 0f ? 0 : (int)Math.Floor(t / duration);
            double pos = done ? duration : duration <= 0f ? 0.0 : Math.Min(duration, t - (double)loop * duration);
            try { Render((float)(Backward(loop) ? duration - pos : pos), loop); }
            catch (Exception e) { TweenManager.Log(e); DoKill(); return; }
            TweenManager.Fire(onUpdate);
            if (!done) { complete = false; return; }
            if (complete || !active) return;
            complete = true;
            playing = false;
            TweenManager.Fire(onComplete);
            // Every completed tween is killed here, whereas DOTween keeps a tween alive when
            // auto-kill is turned off for it.
            DoKill();
        }

        internal void DoComplete()
        {
            if (active && loops >= 0 && !complete) Goto(FullDuration);
        }

        internal void DoKill()
        {
            if (!active) return;
            active = playing = false;
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener(float duration) : base(DOTween.defaultEaseType, duration) { }

        internal float Factor(float position, int loop)
        {
            float f = EaseManager.Evaluate(ease, position, duration);
            return loopType == LoopType.Incremental ? f + loop : f;
        }
    }

    /// A tween from the value read at start to an end value, through a getter and a setter.
    internal sealed class TweenerCore<T> : Tweener
    {
        private readonly DOGetter<T> getter;
        private readonly DOSetter<T> setter;
        private readonly Func<T, T, float, T> lerp;
        private readonly Func<T, T, T> fixEnd;
        private T start, end;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> fixEnd = null)
            : base(duration)
        {
            this.getter = getter; this.setter = setter; end = endValue; this.lerp = lerp; this.fixEnd = fixEnd;
        }

        internal override void Startup()
        {
            start = getter();
            if (fixEnd != null) end = fixEnd(start, end);
        }

        internal override void Render(float position, int loop)
        {
            float f = Factor(position, loop);
            setter(f == 1f ? end : f == 0f ? start : lerp(start, end, f));
        }
    }

    /// A tween through offsets from the start value (punch and shake), easing each segment; it ends where it started.
    internal sealed class PathTweener : Tweener
    {
        private readonly DOGetter<Vector3> getter;
        private readonly DOSetter<Vector3> setter;
        private readonly Vector3[] offsets;
        private Vector3 start;

        internal PathTweener(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3[] offsets, float duration) : base(duration)
        {
            this.getter = getter; this.setter = setter; this.offsets = offsets;
        }

        internal override void Startup() { start = getter(); }

        internal override void Render(float position, int loop)
        {
            int segments = offsets.Length - 1;
            float segment = duration / segments;
            int i = segment <= 0f ? segments - 1 : Math.Min(segments - 1, (int)(position / segment));
            float f = EaseManager.Evaluate(ease, position - i * segment, segment);
            setter(start + Vector3.LerpUnclamped(offsets[i], offsets[i + 1], f));
        }
    }

    internal static class TweenManager
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        static TweenManager()
        {
            Engine.OnFrame += Update;
            Engine.OnReset += Clear;
        }

        internal static void Add(Tween t) { tweens.Add(t); }

        private static void Clear()
        {
            foreach (Tween t in tweens) t.active = t.playing = false;
            tweens.Clear();
        }

        private static void Update()
        {
            if (tweens.Count == 0) return;
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active) continue;
                // The frame time is used as it is, with no global or per-tween time scale such as
                // DOTween.timeScale applies.
                if (t.TargetGone) t.DoKill();
                else if (t.playing) t.Goto(t.elapsed + (t.independentUpdate ? Time.unscaledDeltaTime : Time.deltaTime));
            }
            tweens.RemoveAll(t => !t.active);
        }

        internal static int Kill(object targetOrId, bool complete)
        {
            int n = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || targetOrId == null) continue;
                // Only the target field is compared; DOTween also kills tweens whose id is this
                // object.
                if (!ReferenceEquals(t.target, targetOrId)) continue;
                if (complete) t.DoComplete();
                t.DoKill();
                n++;
            }
            return n;
        }

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Log(e); }
        }

        internal static void Log(Exception e)
        {
            Debug.LogException(e);
        }
    }

    public static class DOTween
    {
        internal const Ease defaultEaseType = Ease.OutQuad;

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new TweenerCore<float>(getter, setter, endValue, duration, (a, b, f) => a + (b - a) * f);
        }

        /// Like DOTween, an int tween sets whole numbers (rounded).
        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return new TweenerCore<int>(getter, setter, endValue, duration, (a, b, f) => (int)Math.Round(a + (b - a) * (double)f));
        }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return new TweenerCore<Vector2>(getter, setter, endValue, duration, Vector2.LerpUnclamped);
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return new TweenerCore<Vector3>(getter, setter, endValue, duration, Vector3.LerpUnclamped);
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return new TweenerCore<Color>(getter, setter, endValue, duration, Color.LerpUnclamped);
        }

        /// Kills the running tweens whose target or id is `targetOrId`; returns how many.
        public static int Kill(object targetOrId, bool complete = false) { return TweenManager.Kill(targetOrId, complete); }
    }
}
