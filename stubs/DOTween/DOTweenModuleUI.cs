// Stand-in for DOTween's UI module: fades and colours of Image/Text, and RectTransform anchored-position tweens.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        static Vector2 Add(Vector2 a, Vector2 b) => a + b;
        static Vector2 Lerp(Vector2 a, Vector2 b, float f) => a + (b - a) * f;

        internal static Tweener Fade(Graphic g, float endValue, float duration)
            => DOTween.To(g, duration, () => g.color.a, a => { var c = g.color; c.a = a; g.color = c; }, endValue, ShortcutExtensions.Add, ShortcutExtensions.Lerp);

        public static Tweener DOFade(this Image target, float endValue, float duration) => Fade(target, endValue, duration);
        public static Tweener DOFade(this Text target, float endValue, float duration) => Fade(target, endValue, duration);

        public static Tweener DOColor(this Image target, Color endValue, float duration)
            => DOTween.To(target, duration, () => target.color, c => target.color = c, endValue, null,
                (a, b, f) => new Color(a.r + (b.r - a.r) * f, a.g + (b.g - a.g) * f, a.b + (b.b - a.b) * f, a.a + (b.a - a.a) * f));

        /// <summary>
        /// The snapping argument is ignored in this stub, unlike DOTween, where true rounds the
        /// tweened values to whole numbers.
        /// </summary>
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => DOTween.To(target, duration, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, Add, Lerp);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
            => DOTween.To(target, duration, () => target.anchoredPosition.y, y => { var p = target.anchoredPosition; p.y = y; target.anchoredPosition = p; },
                endValue, ShortcutExtensions.Add, ShortcutExtensions.Lerp);
    }
}
