// Stand-in for the DOTween plug-in: the chained settings and callbacks, and the tween controls.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        private static bool Ok(Tween t) { return t != null && t.active; }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (Ok(t)) t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (Ok(t) && !t.started) t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { if (Ok(t) && !t.started) t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (Ok(t) && !t.started) { t.loopType = loopType; t.SetLoops(loops); }
            return t;
        }
        /// True runs the tween on unscaled time, so it plays while Time.timeScale is 0.
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { if (Ok(t)) t.independentUpdate = isIndependentUpdate; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { if (Ok(t)) t.target = target; return t; }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { if (Ok(t)) t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (Ok(t)) t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (Ok(t)) t.onComplete = action; return t; }
    }

    /// Controls on a tween; like DOTween they do nothing on a null or killed tween.
    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active) return;
            if (complete) t.DoComplete();
            t.DoKill();
        }

        public static bool IsPlaying(this Tween t) { return t != null && t.active && t.playing; }
    }
}
