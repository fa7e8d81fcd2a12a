// Stand-in for the DOTween plug-in: the Ease types and their easing curves.
using System;

namespace DG.Tweening
{
    /// <summary>
    /// Turns an ease and an elapsed time into an eased fraction. Only part of DOTween's Ease list
    /// exists here, so InCubic, Flash and others are missing and the later members have other
    /// numbers than in DOTween.
    /// </summary>
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, OutExpo, InOutExpo, OutElastic, OutBack, InOutBounce
    }

    internal static class EaseManager
    {
        /// <summary>
        /// These values are fixed here, whereas DOTween's SetEase can set overshoot, amplitude and
        /// period for each tween.
        /// </summary>
        private const double Overshoot = 1.70158, Tau = 2.0 * Math.PI;

        /// The eased fraction (0 at time 0, 1 at the duration; Back and Elastic overshoot in between).
        internal static float Evaluate(Ease ease, float time, float duration)
        {
            if (duration <= 0f || time >= duration) return 1f;
            if (time <= 0f) return 0f;
            return (float)Curve(ease, time / (double)duration);
        }

        private static double Curve(Ease ease, double t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1.0 - Math.Cos(t * Math.PI / 2.0);
                case Ease.OutSine: return Math.Sin(t * Math.PI / 2.0);
                case Ease.InOutSine: return -(Math.Cos(Math.PI * t) - 1.0) / 2.0;
                case Ease.InQuad: return In(t, 2);
                case Ease.InOutQuad: return InOut(t, 2);
                case Ease.OutExpo: return 1.0 - Math.Pow(2.0, -10.0 * t);
                case Ease.InOutExpo: return t < 0.5 ? Math.Pow(2.0, 20.0 * t - 10.0) / 2.0 : (2.0 - Math.Pow(2.0, -20.0 * t + 10.0)) / 2.0;
                case Ease.OutElastic: return Math.Pow(2.0, -10.0 * t) * Math.Sin((t - 0.075) * Tau / 0.3) + 1.0;
                case Ease.OutBack: { double u = t - 1.0; return u * u * ((Overshoot + 1.0) * u + Overshoot) + 1.0; }
                case Ease.InOutBounce: return t < 0.5 ? (1.0 - OutBounce(1.0 - 2.0 * t)) / 2.0 : (1.0 + OutBounce(2.0 * t - 1.0)) / 2.0;
                default: return Out(t, 2); // OutQuad, and Unset as the default ease
            }
        }

        private static double In(double t, int p) { return Math.Pow(t, p); }
        private static double Out(double t, int p) { return 1.0 - Math.Pow(1.0 - t, p); }
        private static double InOut(double t, int p) { return t < 0.5 ? Math.Pow(2.0, p - 1) * Math.Pow(t, p) : 1.0 - Math.Pow(-2.0 * t + 2.0, p) / 2.0; }

        private static double OutBounce(double t)
        {
            const double n = 7.5625, d = 2.75;
            if (t < 1.0 / d) return n * t * t;
            if (t < 2.0 / d) { t -= 1.5 / d; return n * t * t + 0.75; }
            if (t < 2.5 / d) { t -= 2.25 / d; return n * t * t + 0.9375; }
            t -= 2.625 / d;
            return n * t * t + 0.984375;
        }
    }
}
