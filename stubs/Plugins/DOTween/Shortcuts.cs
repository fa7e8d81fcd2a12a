// Stand-in for the DOTween plug-in: the shortcut tweens on Transform, RectTransform, Camera and SpriteRenderer, and DOKill.
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Each shortcut builds a tween, through DOTween.To or through a path of offsets, and makes the
    /// component its target and owner. DOKill on that component finds the tween, and destroying the
    /// component kills it. The start value is read when the tween first runs, not when the shortcut
    /// is called.
    /// </summary>
    public static class ShortcutExtensions
    {
        /// Makes `c` the tween's target (for DOKill) and its owner (its destruction kills the tween).
        internal static Tweener Own(Component c, Tweener t) { t.target = c; t.owner = c; return t; }

        /// <summary>
        /// DOTween's move, anchor and punch shortcuts also take a snapping argument; these take
        /// none and never round.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Own(target, DOTween.To(() => target.position, x => target.position = x, endValue, duration));
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return Own(target, DOTween.To(() => target.position.x, x => { Vector3 p = target.position; p.x = x; target.position = p; }, endValue, duration));
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return Own(target, DOTween.To(() => target.position.y, x => { Vector3 p = target.position; p.y = x; target.position = p; }, endValue, duration));
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return Own(target, DOTween.To(() => target.localPosition.x, x => { Vector3 p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Own(target, DOTween.To(() => target.localScale, x => target.localScale = x, endValue, duration));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        /// Turns to the end angles the short way round (per axis), like DOTween's RotateMode.Fast.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            // DOTween's DORotate and DOLocalRotate take a RotateMode; there is none here, and the
            // turn always takes the short way on each axis.
            return Own(target, Rotation(() => target.eulerAngles, x => target.rotation = Quaternion.Euler(x), endValue, duration));
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            return Own(target, Rotation(() => target.localEulerAngles, x => target.localRotation = Quaternion.Euler(x), endValue, duration));
        }

        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return Own(target, new PathTweener(() => target.localPosition, x => target.localPosition = x, Punch(punch, duration, vibrato, elasticity), duration));
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return Own(target, new PathTweener(() => target.localScale, x => target.localScale = x, Punch(punch, duration, vibrato, elasticity), duration));
        }

        /// Shakes the local position in the XY plane, fading out, and ends where it started.
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f)
        {
            // This always fades out; DOTween's version also takes snapping and fadeOut arguments.
            return Own(target, new PathTweener(() => target.localPosition, x => target.localPosition = x, Shake(new Vector3(strength, strength, 0f), true, duration, vibrato, randomness), duration));
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f)
        {
            return Own(target, new PathTweener(() => target.localEulerAngles, x => target.localRotation = Quaternion.Euler(x), Shake(strength, false, duration, vibrato, randomness), duration));
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return Own(target, DOTween.To(() => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration));
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return Own(target, DOTween.To(() => target.anchoredPosition.y, x => { Vector2 p = target.anchoredPosition; p.y = x; target.anchoredPosition = p; }, endValue, duration));
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return Own(target, DOTween.To(() => target.sizeDelta, x => target.sizeDelta = x, endValue, duration));
        }

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
        {
            return Own(target, DOTween.To(() => target.orthographicSize, x => target.orthographicSize = x, endValue, duration));
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return Own(target, DOTween.To(() => target.color, x => target.color = x, endValue, duration));
        }

        /// Kills the tweens whose target (or id) is this component; with `complete` they jump to their end first.
        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }

        private static Tweener Rotation(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return new TweenerCore<Vector3>(getter, setter, endValue, duration, Vector3.LerpUnclamped,
                (s, e) => new Vector3(s.x + Wrap(e.x - s.x), s.y + Wrap(e.y - s.y), s.z + Wrap(e.z - s.z)));
        }

        private static float Wrap(float degrees)
        {
            degrees %= 360f;
            return degrees > 180f ? degrees - 360f : degrees < -180f ? degrees + 360f : degrees;
        }

        private static int Waypoints(int vibrato, float duration) { return Math.Max(2, (int)(vibrato * duration)); }

        /// Offsets from the start: the punch, then back past the start by `elasticity`, shrinking to nothing.
        private static Vector3[] Punch(Vector3 punch, float duration, int vibrato, float elasticity)
        {
            int n = Waypoints(vibrato, duration);
            var offsets = new Vector3[n + 2];
            for (int i = 0; i < n; i++)
                offsets[i + 1] = punch * ((n - i) / (float)n) * (i % 2 == 0 ? 1f : -Mathf.Clamp01(elasticity));
            return offsets;
        }

        /// Random offsets that fade out: in the plane each turns about 180 degrees (give or take `randomness`)
        /// from the last; otherwise each axis flips sign with a random size.
        private static Vector3[] Shake(Vector3 strength, bool planar, float duration, int vibrato, float randomness)
        {
            int n = Waypoints(vibrato, duration);
            var offsets = new Vector3[n + 2];
            float angle = UnityEngine.Random.Range(0f, 360f), spread = Mathf.Clamp(randomness, 0f, 180f);
            for (int i = 0; i < n; i++)
            {
                float fade = (n - i) / (float)n;
                if (planar)
                {
                    angle += i == 0 ? 0f : 180f + UnityEngine.Random.Range(-spread, spread);
                    float rad = angle * Mathf.Deg2Rad;
                    offsets[i + 1] = new Vector3(Mathf.Cos(rad) * strength.x, Mathf.Sin(rad) * strength.y, 0f) * fade;
                }
                else offsets[i + 1] = strength * fade * (i % 2 == 0 ? 1f : -1f) * UnityEngine.Random.Range(1f - spread / 180f, 1f);
            }
            return offsets;
        }
    }
}
