// Stand-in for DOTween's ShortcutExtensions: tweens of a Transform's local position, scale and rotation, and DOKill.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        internal static float Add(float a, float b) => a + b;
        internal static float Lerp(float a, float b, float f) => a + (b - a) * f;
        internal static Vector3 Add(Vector3 a, Vector3 b) => a + b;
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float f) => a + (b - a) * f;

        /// <summary>
        /// The snapping argument is ignored here too, where DOTween rounds the tweened values to
        /// whole numbers when it is true.
        /// </summary>
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
            => DOTween.To(t, duration, () => t.localPosition, v => t.localPosition = v, endValue, Add, Lerp);

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false)
            => DOTween.To(t, duration, () => t.localPosition.y, y => { var p = t.localPosition; p.y = y; t.localPosition = p; }, endValue, Add, Lerp);

        public static Tweener DOScale(this Transform t, float endValue, float duration)
            => DOTween.To(t, duration, () => t.localScale, v => t.localScale = v, new Vector3(endValue, endValue, endValue), Add, Lerp);

        // LocalAxisAdd: turns by endValue (Euler degrees) from where it starts, around its own axes.
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode)
            => DOTween.To(t, duration, () => t.localRotation, q => t.localRotation = q, default(Quaternion), null,
                (from, to, f) => Mul(from, Quaternion.Euler(endValue * f)));

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        static Quaternion Mul(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    }
}
