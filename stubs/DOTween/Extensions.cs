// Stand-in for DOTween (DG.Tweening): settings, callbacks and control as chained extension methods.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        /// <summary>Delay before the tween starts; inside a sequence it offsets the tween's place.</summary>
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && t.active && !t.started) { t.delay = t.delayLeft = System.Math.Max(0f, delay); }
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) t.ease = ease; return t; }
        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            if (t != null) { t.ease = Ease.INTERNAL_Custom; t.curve = animCurve; }
            return t;
        }

        /// <summary>-1 loops forever.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (t != null && !t.started) { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; }
            return t;
        }

        /// <summary>True: the tween runs on unscaled time (goes on while Time.timeScale is 0).</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            if (t != null) t.independent = isIndependentUpdate;
            return t;
        }

        /// <summary>
        /// updateType is ignored here, so Late, Fixed and Manual tweens still step on the frame
        /// update, unlike DOTween, which runs them in LateUpdate, FixedUpdate or only on a manual
        /// update call.
        /// </summary>
        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween
            => t.SetUpdate(isIndependentUpdate);

        public static T SetId<T>(this T t, object id) where T : Tween { if (t != null) t.id = id; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { if (t != null) t.target = target; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { if (t != null) t.autoKill = autoKillOnCompletion; return t; }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onStart = action; return t; }
        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onPlay = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onUpdate = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onStepComplete = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onKill = action; return t; }

        public static Sequence Append(this Sequence s, Tween t) => s.Add(s.duration, t, null);
        public static Sequence Join(this Sequence s, Tween t) => s.Add(s.lastAt, t, null);
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) => s.Add(atPosition, t, null);
        public static Sequence Prepend(this Sequence s, Tween t)
            => t == null || !t.active || t.owner != null ? s : s.Shift(t.delay + (t.loops < 0 ? t.duration : t.Full)).Add(0f, t, null, true);
        public static Sequence AppendInterval(this Sequence s, float interval) => s.Interval(interval);
        public static Sequence PrependInterval(this Sequence s, float interval) => s.Shift(System.Math.Max(0f, interval));
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) => s.Add(s.duration, null, callback);
        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback) => s.Add(atPosition, null, callback);
        public static Sequence PrependCallback(this Sequence s, TweenCallback callback) => s.Add(0f, null, callback, true);
    }

    public static class TweenExtensions
    {
        /// <summary>Stops the tween without callbacks (OnKill aside); complete: jump to the end first (OnComplete fires).</summary>
        public static void Kill(this Tween t, bool complete = false) { if (t != null) t.DoKill(complete); }

        /// <summary>Jumps to the end and fires OnComplete; withCallbacks also fires a sequence's inner callbacks.</summary>
        public static void Complete(this Tween t) => t.Complete(false);
        public static void Complete(this Tween t, bool withCallbacks) { if (t != null) t.DoComplete(withCallbacks); }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.active && t.owner == null && !t.playing && !t.complete)
            {
                t.playing = true;
                if (t.started) Tween.Call(t.onPlay);
            }
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween { if (t != null && t.owner == null) t.playing = false; return t; }

        public static void Restart(this Tween t, bool includeDelay = true)
        {
            if (t == null || !t.active || t.owner != null) return;
            t.Reset();
            t.delayLeft = includeDelay ? t.delay : 0f;
            t.playing = true;
        }

        /// <summary>Back to the start values, paused.</summary>
        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            if (t == null || !t.active || t.owner != null) return;
            t.Reset();
            if (includeDelay) t.delayLeft = t.delay;
            t.playing = false;
        }

        /// <summary>Jumps to a time (delay excluded) without callbacks.</summary>
        public static void Goto(this Tween t, float to, bool andPlay = false)
        {
            if (t == null || !t.active || t.owner != null) return;
            if (to < t.pos || t.complete) t.Reset();
            t.delayLeft = 0f;
            t.MoveTo(System.Math.Max(0f, to), false, false);
            if (t.active) t.playing = andPlay && !t.complete;
        }

        public static bool IsActive(this Tween t) => t != null && t.active;
        public static bool IsPlaying(this Tween t) => t != null && t.active && t.playing && !t.complete;
        public static bool IsComplete(this Tween t) => t != null && t.complete;
        public static float Duration(this Tween t, bool includeLoops = true) => t == null ? 0f : includeLoops ? t.Full : t.duration;
        public static float Elapsed(this Tween t, bool includeLoops = true) => t == null ? 0f : includeLoops ? t.pos : t.pos - t.done * t.duration;
        public static float ElapsedPercentage(this Tween t, bool includeLoops = true)
        {
            if (t == null) return 0f;
            float d = t.Duration(includeLoops);
            return d <= 0f || float.IsInfinity(d) ? (t.complete ? 1f : 0f) : t.Elapsed(includeLoops) / d;
        }
    }
}
