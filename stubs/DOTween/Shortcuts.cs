// Stand-in for DOTween (DG.Tweening): the DO… shortcuts the game calls on Transform, RectTransform and UI graphics.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => V3(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        /// <summary>
        /// snapping is ignored here, while in DOTween true rounds the tweened values to whole
        /// numbers.
        /// </summary>
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => V3(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);

        /// <summary>Tweens the euler angles; Fast takes the shortest way on each axis.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var t = new ValueTweener<Vector3>(() => target.eulerAngles, v => target.eulerAngles = v, endValue, duration, Vector3.LerpUnclamped,
                mode == RotateMode.Fast ? (s, e) => new Vector3(s.x + Delta(s.x, e.x), s.y + Delta(s.y, e.y), s.z + Delta(s.z, e.z)) : null);
            t.target = target;
            return t;
        }

        /// <summary>
        /// As in DOLocalMove, snapping is ignored here, as it is in DOAnchorPosY.
        /// </summary>
        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
            => F(target, () => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(x, target.anchoredPosition.y), endValue, duration);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
            => F(target, () => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration);

        /// <summary>Fades the alpha of an Image, Text or other Graphic.</summary>
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
            => F(target, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration);

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            var t = new ValueTweener<Color>(() => target.color, c => target.color = c, endValue, duration, Color.LerpUnclamped);
            t.target = target;
            return t;
        }

        static Tweener V3(Object target, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 end, float duration)
            => new ValueTweener<Vector3>(get, set, end, duration, Vector3.LerpUnclamped) { target = target };

        static Tweener F(Object target, DOGetter<float> get, DOSetter<float> set, float end, float duration)
            => new ValueTweener<float>(get, set, end, duration, DOTween.LerpF) { target = target };

        static float Delta(float from, float to)
        {
            float d = (to - from) % 360f;
            return d > 180f ? d - 360f : d < -180f ? d + 360f : d;
        }
    }
}
