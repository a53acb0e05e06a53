// Stand-in for DOTween (DG.Tweening): the settings chained onto a tween and the shortcuts that
// tween a transform's or a material's value.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.m_Ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.m_Delay = delay; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.m_OnComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            Tweener.To(target, () => target.localScale, v => target.localScale = v, endValue, duration, (a, b, t) => a + (b - a) * t);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            Tweener.To(target, () => target.localPosition.y, y =>
            {
                Vector3 p = target.localPosition;
                p.y = snapping ? Mathf.Round(y) : y;
                target.localPosition = p;
            }, endValue, duration, Mathf.LerpUnclamped);

        public static Tweener DOColor(this Material target, Color endValue, string property, float duration) =>
            Tweener.To(target, () => target.GetColor(property), c => target.SetColor(property, c), endValue, duration, Color.Lerp);
    }
}
