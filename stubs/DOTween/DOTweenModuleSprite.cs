// Stand-in for DOTween's Sprite module: fading a SpriteRenderer's colour.
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTweenModuleSprite
    {
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
            => DOTween.To(target, duration, () => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, ShortcutExtensions.Add, ShortcutExtensions.Lerp);
    }
}
