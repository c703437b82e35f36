// Stand-in for DOTween's shortcut extensions on the engine's components, the ones the program
// calls; the tweens end at once (see Tween.cs).
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener<Vector3> DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener<Vector3>(target, value => target.position = value, endValue);
        }

        public static Tweener<Vector3> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener<Vector3>(target, value => target.localScale = value, endValue);
        }

        public static Tweener<Color> DOColor(this Image target, Color endValue, float duration)
        {
            return new Tweener<Color>(target, value => target.color = value, endValue);
        }

        /// <summary>Stops the target's running tweens where they are.</summary>
        public static void DOKill(this Component target) => Tween.Kill(target);

        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.ease = ease;
            return tween;
        }
    }
}
