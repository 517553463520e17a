// Stand-in for DOTween (DG.Tweening): the easing equations (the usual Penner curves).
using System;
using UnityEngine;

namespace DG.Tweening
{
    internal static class Eases
    {
        /// <summary>
        /// The Back overshoot is fixed at this value here, while DOTween reads it per tween from
        /// the overshoot argument of SetEase, whose default is this same 1.70158.
        /// </summary>
        const float Back = 1.70158f, HalfPi = (float)(Math.PI / 2);

        /// <summary>Eased fraction for x (0..1 along the tween).</summary>
        internal static float Eval(Ease e, AnimationCurve curve, float x)
        {
            switch (e)
            {
                case Ease.Unset: return DOTween.defaultEaseType == Ease.Unset ? Eval(Ease.OutQuad, curve, x) : Eval(DOTween.defaultEaseType, curve, x);
                case Ease.InSine: return 1f - (float)Math.Cos(x * HalfPi);
                case Ease.OutSine: return (float)Math.Sin(x * HalfPi);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * x) - 1f);
                case Ease.InQuad: return In(x, 2);
                case Ease.OutQuad: return Out(x, 2);
                case Ease.InOutQuad: return InOut(x, 2);
                case Ease.InCubic: return In(x, 3);
                case Ease.OutCubic: return Out(x, 3);
                case Ease.InOutCubic: return InOut(x, 3);
                case Ease.InQuart: return In(x, 4);
                case Ease.OutQuart: return Out(x, 4);
                case Ease.InOutQuart: return InOut(x, 4);
                case Ease.InQuint: return In(x, 5);
                case Ease.OutQuint: return Out(x, 5);
                case Ease.InOutQuint: return InOut(x, 5);
                case Ease.InExpo: return x <= 0f ? 0f : P(2f, 10f * x - 10f);
                case Ease.OutExpo: return x >= 1f ? 1f : 1f - P(2f, -10f * x);
                case Ease.InOutExpo:
                    if (x <= 0f || x >= 1f) return x <= 0f ? 0f : 1f;
                    return x < 0.5f ? P(2f, 20f * x - 10f) / 2f : (2f - P(2f, -20f * x + 10f)) / 2f;
                case Ease.InCirc: return 1f - Sqrt(1f - x * x);
                case Ease.OutCirc: return Sqrt(1f - (x - 1f) * (x - 1f));
                case Ease.InOutCirc: return x < 0.5f ? (1f - Sqrt(1f - 4f * x * x)) / 2f : (Sqrt(1f - P(-2f * x + 2f, 2f)) + 1f) / 2f;
                // The elastic curves here use a fixed amplitude and period, while DOTween takes
                // both from the amplitude and period arguments of SetEase.
                case Ease.InElastic:
                    if (x <= 0f || x >= 1f) return x <= 0f ? 0f : 1f;
                    return -P(2f, 10f * x - 10f) * (float)Math.Sin((10f * x - 10.75f) * (2 * Math.PI / 3));
                case Ease.OutElastic:
                    if (x <= 0f || x >= 1f) return x <= 0f ? 0f : 1f;
                    return P(2f, -10f * x) * (float)Math.Sin((10f * x - 0.75f) * (2 * Math.PI / 3)) + 1f;
                case Ease.InOutElastic:
                    if (x <= 0f || x >= 1f) return x <= 0f ? 0f : 1f;
                    double s = Math.Sin((20f * x - 11.125f) * (2 * Math.PI / 4.5));
                    return x < 0.5f ? -(P(2f, 20f * x - 10f) * (float)s) / 2f : P(2f, -20f * x + 10f) * (float)s / 2f + 1f;
                case Ease.InBack: return (Back + 1f) * x * x * x - Back * x * x;
                case Ease.OutBack: return 1f + (Back + 1f) * P(x - 1f, 3f) + Back * P(x - 1f, 2f);
                case Ease.InOutBack:
                    const float c = Back * 1.525f;
                    return x < 0.5f ? P(2f * x, 2f) * ((c + 1f) * 2f * x - c) / 2f
                                    : (P(2f * x - 2f, 2f) * ((c + 1f) * (2f * x - 2f) + c) + 2f) / 2f;
                case Ease.InBounce: return 1f - OutBounce(1f - x);
                case Ease.OutBounce: return OutBounce(x);
                case Ease.InOutBounce: return x < 0.5f ? (1f - OutBounce(1f - 2f * x)) / 2f : (1f + OutBounce(2f * x - 1f)) / 2f;
                case Ease.INTERNAL_Zero: return 1f;
                case Ease.INTERNAL_Custom: return curve != null ? curve.Evaluate(x) : x;
                default: return x; // Linear and the Flash eases
            }
        }

        static float P(float a, float b) => (float)Math.Pow(a, b);
        static float Sqrt(float a) => (float)Math.Sqrt(Math.Max(0f, a));
        static float In(float x, int n) => P(x, n);
        static float Out(float x, int n) => 1f - P(1f - x, n);
        static float InOut(float x, int n) => x < 0.5f ? P(2f, n - 1) * P(x, n) : 1f - P(-2f * x + 2f, n) / 2f;

        static float OutBounce(float x)
        {
            const float n = 7.5625f, d = 2.75f;
            if (x < 1f / d) return n * x * x;
            if (x < 2f / d) { x -= 1.5f / d; return n * x * x + 0.75f; }
            if (x < 2.5f / d) { x -= 2.25f / d; return n * x * x + 0.9375f; }
            x -= 2.625f / d; return n * x * x + 0.984375f;
        }
    }
}
