// Stand-in for the DOTween plug-in: the UI shortcut tweens on Graphic (so Image and TMP text), Image and CanvasGroup.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensionsUI
    {
        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return ShortcutExtensions.Own(target, DOTween.To(() => target.color, x => target.color = x, endValue, duration));
        }

        /// Fades the alpha only; the colour channels keep whatever they are while it runs.
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return ShortcutExtensions.Own(target, DOTween.To(() => target.color.a, x => { Color c = target.color; c.a = x; target.color = c; }, endValue, duration));
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return ShortcutExtensions.Own(target, DOTween.To(() => target.alpha, x => target.alpha = x, endValue, duration));
        }

        /// Runs the image colour through the gradient; the ease shapes the walk along it.
        public static Tweener DOGradientColor(this Image target, Gradient gradient, float duration)
        {
            return ShortcutExtensions.Own(target, DOTween.To(() => 0f, x => target.color = gradient.Evaluate(x), 1f, duration));
        }
    }
}
