// Stand-in for the DOTween plug-in: Sequence, a timeline of nested tweens, intervals and callbacks.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        private class Item { public double at; public Tween tween; public TweenCallback callback; }

        private readonly List<Item> items = new List<Item>();
        internal double lastInsert;
        private double previous = -1.0;
        private int renderedLoop = -1;

        internal Sequence() : base(Ease.Linear, 0f) { }

        internal Sequence Add(double at, Tween t, TweenCallback callback)
        {
            if (!active || started) return this;
            if (t != null)
            {
                if (!t.active || t.parent != null || t.started || t == this) return this;
                t.parent = this;
                if (t.loops < 0) t.loops = 1;
            }
            items.Add(new Item { at = at, tween = t, callback = callback });
            if (t != null) lastInsert = at;
            duration = Math.Max(duration, (float)(at + (t != null ? t.FullDuration : 0.0)));
            return this;
        }

        internal Sequence AddInterval(float interval)
        {
            if (!active || started) return this;
            lastInsert = duration;
            duration += Math.Max(0f, interval);
            return this;
        }

        internal override void Startup() { }

        internal override void Render(float position, int loop)
        {
            if (renderedLoop >= 0 && loop != renderedLoop)
            {
                Seek(Backward(renderedLoop) ? 0.0 : duration);
                if (!Backward(loop) && !Backward(renderedLoop))
                {
                    for (int k = items.Count - 1; k >= 0; k--)
                        if (items[k].tween != null && items[k].tween.started && items[k].tween.active) items[k].tween.Goto(0.0);
                    previous = -1.0;
                }
            }
            renderedLoop = loop;
            Seek(EaseManager.Evaluate(ease, position, duration) * (double)duration);
        }

        /// Moves the timeline from the previous time to `time`: nested tweens in the swept span are updated,
        /// callbacks passed over are fired (in the direction of play).
        private void Seek(double time)
        {
            bool forward = time >= previous;
            double lo = Math.Min(previous, time), hi = Math.Max(previous, time);
            for (int k = 0; k < items.Count && active; k++)
            {
                Item it = items[forward ? k : items.Count - 1 - k];
                if (it.tween != null)
                {
                    double end = it.at + it.tween.FullDuration;
                    if (!it.tween.active || hi < it.at || (lo >= end && !(end == it.at && lo <= it.at))) continue;
                    if (it.tween.TargetGone) it.tween.DoKill(); else it.tween.Goto(time - it.at);
                }
                else if (forward ? previous < it.at && it.at <= time : time <= it.at && it.at < previous) TweenManager.Fire(it.callback);
            }
            previous = time;
        }

        internal override void Killed()
        {
            foreach (Item it in items) if (it.tween != null) it.tween.DoKill();
        }
    }
}
