// Stand-in for DOTween (DG.Tweening): the static DOTween class (settings, creation, control) and DOVirtual.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Creates and controls tweens. Root tweens are stepped on EngineLoop.FrameUpdate, starting the frame
    /// after they were made, by deltaTime (unscaledDeltaTime when independent of time scale).
    /// </summary>
    public static class DOTween
    {
        public static bool defaultTimeScaleIndependent, defaultAutoKill = true;
        public static Ease defaultEaseType = Ease.OutQuad;
        public static float timeScale = 1f;

        static readonly List<Tween> tweens = new List<Tween>();
        static int frame;
        static bool updating;

        static DOTween()
        {
            EngineLoop.FrameUpdate += Update;
            EngineLoop.Resetting += () =>
            {
                foreach (Tween t in tweens) { t.active = t.playing = false; }
                tweens.Clear();
                defaultTimeScaleIndependent = false; defaultAutoKill = true;
                defaultEaseType = Ease.OutQuad; timeScale = 1f;
            };
        }

        internal static void Add(Tween t) { t.born = updating ? frame : frame + 1; tweens.Add(t); }
        internal static void Remove(Tween t) => tweens.Remove(t);

        /// <summary>True when the tween's target is a destroyed Unity object (such tweens are killed).</summary>
        internal static bool Dead(Tween t) => t.target is UnityEngine.Object o && o == null;

        static void Update()
        {
            frame++;
            updating = true;
            try
            {
                foreach (Tween t in tweens.ToArray())
                {
                    if (!t.active || t.owner != null || t.born >= frame) continue;
                    if (Dead(t)) { t.Despawn(); continue; }
                    if (!t.playing) continue;
                    float dt = (t.independent ? Time.unscaledDeltaTime : Time.deltaTime) * t.timeScale * timeScale;
                    try { t.Tick(dt); }
                    catch (Exception e) { Debug.LogException(e); t.Despawn(); }
                }
            }
            finally { updating = false; }
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => new ValueTweener<float>(getter, setter, endValue, duration, LerpF);

        /// <summary>Tweens only the alpha of a colour; the other channels are read fresh each step.</summary>
        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
            => To(() => getter().a, a => { Color c = getter(); c.a = a; setter(c); }, endValue, duration);

        public static Sequence Sequence() => new Sequence();

        /// <summary>Kills the tweens whose target or id is targetOrId; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            if (targetOrId != null)
                foreach (Tween t in tweens.ToArray())
                    if (t.active && Matches(t, targetOrId)) { t.DoKill(complete); n++; }
            return n;
        }

        public static int KillAll(bool complete = false)
        {
            int n = 0;
            foreach (Tween t in tweens.ToArray()) if (t.active) { t.DoKill(complete); n++; }
            return n;
        }

        public static int Complete(object targetOrId, bool withCallbacks = false)
        {
            int n = 0;
            if (targetOrId != null)
                foreach (Tween t in tweens.ToArray())
                    if (t.active && Matches(t, targetOrId)) { t.DoComplete(withCallbacks); n++; }
            return n;
        }

        public static bool IsTweening(object targetOrId)
        {
            foreach (Tween t in tweens) if (t.active && Matches(t, targetOrId)) return true;
            return false;
        }

        static bool Matches(Tween t, object x) => Equals(t.target, x) || Equals(t.id, x);

        internal static float LerpF(float a, float b, float t) => a + (b - a) * t;
    }

    public static class DOVirtual
    {
        /// <summary>The value eased between from and to at the given fraction (not clamped).</summary>
        public static float EasedValue(float from, float to, float lifetimePercentage, Ease easeType)
            => from + (to - from) * Eases.Eval(easeType, null, lifetimePercentage);

        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            float v = from;
            return DOTween.To(() => v, x => { v = x; onVirtualUpdate?.Invoke(x); }, to, duration);
        }

        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            Sequence s = DOTween.Sequence().Interval(delay);
            s.independent = ignoreTimeScale;
            return s.Add(s.duration, null, callback);
        }
    }
}
