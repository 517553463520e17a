// Stand-in for DOTween (DG.Tweening): Tween, Tweener and Sequence, advanced by the engine loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// A running tween. Time runs delay first, then loops of <c>duration</c>; it is stepped by DOTween's
    /// frame update from the frame after its creation (or by the Sequence that holds it).
    /// </summary>
    public abstract class Tween
    {
        public object target, id;
        public float timeScale = 1f;

        internal float delay, delayLeft, duration, pos;     // pos: time inside the loops, delay excluded
        internal int loops = 1, done;                       // done: completed loops
        internal LoopType loopType;
        internal Ease ease;
        internal AnimationCurve curve;
        internal bool independent, autoKill, active = true, playing = true, started, complete;
        internal Sequence owner;
        internal int born;
        internal TweenCallback onStart, onPlay, onUpdate, onStepComplete, onComplete, onKill;

        internal Tween()
        {
            independent = DOTween.defaultTimeScaleIndependent;
            autoKill = DOTween.defaultAutoKill;
            ease = DOTween.defaultEaseType;
            DOTween.Add(this);
        }

        internal float Full => loops < 0 ? float.PositiveInfinity : duration * loops;

        /// <summary>Reads the start values (first time the tween is reached).</summary>
        internal abstract void Startup();
        /// <summary>Applies the state at time t of the current loop.</summary>
        internal abstract void Render(float t, bool fire);
        internal virtual void NextLoop() { }

        /// <summary>Back to the start, start values applied, no callbacks.</summary>
        internal virtual void Reset()
        {
            pos = 0f; done = 0; complete = false;
            if (started) Render(0f, false);
        }

        internal void Tick(float dt)
        {
            if (delayLeft > 0f)
            {
                delayLeft -= dt;
                if (delayLeft > 0f) return;
                dt = -delayLeft; delayLeft = 0f;
            }
            MoveTo(pos + dt, true, true);
        }

        /// <summary>Moves forward to time 'to'; fireSelf: own callbacks, fireInner: a sequence's inner ones.</summary>
        internal void MoveTo(float to, bool fireSelf, bool fireInner)
        {
            if (!started)
            {
                started = true;
                if (duration <= 0f && loops != 1) loops = 1;
                Startup();
                if (fireSelf) { Call(onStart); Call(onPlay); }
                if (!active) return;
            }
            if (complete) return;
            if (to > Full) to = Full;
            while (true)
            {
                float end = (done + 1) * duration;
                if (to < end) { Render(to - done * duration, fireInner); pos = to; break; }
                Render(duration, fireInner);
                if (!active) return;
                done++; pos = end;
                if (fireSelf) Call(onStepComplete);
                if (!active) return;
                if (loops >= 0 && done >= loops) { complete = true; playing = false; break; }
                NextLoop();
            }
            if (fireSelf) Call(onUpdate);
            if (complete && active)
            {
                if (fireSelf || owner == null) Call(onComplete);
                if (autoKill && owner == null && active) Despawn();
            }
        }

        internal void DoComplete(bool withCallbacks)
        {
            if (!active || owner != null || complete) return;
            if (loops < 0) loops = done + 1;
            delayLeft = 0f;
            MoveTo(Full, true, withCallbacks);
        }

        internal void DoKill(bool completeFirst)
        {
            if (!active || owner != null) return;
            if (completeFirst) DoComplete(true);
            if (active) Despawn();
        }

        /// <summary>Removes the tween (and a sequence's children); OnKill is the only callback.</summary>
        internal virtual void Despawn()
        {
            if (!active) return;
            active = false; playing = false;
            DOTween.Remove(this);
            Call(onKill);
        }

        internal static void Call(TweenCallback cb)
        {
            if (cb == null) return;
            // Every exception thrown by a callback is caught and logged with Debug.LogException.
            // DOTween itself catches callback exceptions only when safe mode is on, and then logs
            // a warning.
            try { cb(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener() { }
    }

    /// <summary>A tweener of one value type through a getter and setter.</summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, T> fixEnd;
        readonly T endValue;
        T start, end, start0, end0;

        internal ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> fixEnd = null)
        {
            this.getter = getter; this.setter = setter; this.endValue = endValue; this.lerp = lerp; this.fixEnd = fixEnd;
            this.duration = Math.Max(0f, duration);
        }

        internal override void Startup()
        {
            start0 = start = getter();
            end0 = end = fixEnd != null ? fixEnd(start, endValue) : endValue;
        }

        internal override void Render(float t, bool fire)
        {
            if (loopType == LoopType.Yoyo && (done & 1) == 1) t = duration - t;
            float x = duration > 0f ? Math.Min(1f, Math.Max(0f, t / duration)) : 1f;
            setter(lerp(start, end, Eases.Eval(ease, curve, x)));
        }

        internal override void NextLoop()
        {
            if (loopType != LoopType.Incremental) return;
            T s = start; start = end; end = lerp(s, end, 2f);
        }

        internal override void Reset()
        {
            start = start0; end = end0;
            base.Reset();
        }
    }

    /// <summary>Tweens, intervals and callbacks laid out on one timeline; the tweens in it are driven by it.</summary>
    public sealed class Sequence : Tween
    {
        struct Item { public float at; public Tween tween; public TweenCallback cb; }
        readonly List<Item> items = new List<Item>();
        internal float lastAt;
        float last = -1f;

        internal Sequence() { ease = Ease.Linear; }

        internal Sequence Add(float at, Tween t, TweenCallback cb, bool first = false)
        {
            float span = 0f;
            if (t != null)
            {
                if (!t.active || t.owner != null || t == this) return this;
                DOTween.Remove(t);
                t.owner = this;
                if (t.loops < 0) t.loops = 1;
                span = t.delay + t.Full;
            }
            else if (cb == null) return this;
            int i = first ? 0 : items.FindIndex(x => x.at > at);
            items.Insert(i < 0 ? items.Count : i, new Item { at = at, tween = t, cb = cb });
            lastAt = at;
            duration = Math.Max(duration, at + span);
            return this;
        }

        internal Sequence Shift(float by)
        {
            for (int i = 0; i < items.Count; i++) { var it = items[i]; it.at += by; items[i] = it; }
            duration += by;
            return this;
        }

        internal Sequence Interval(float length) { lastAt = duration; duration += Math.Max(0f, length); return this; }

        internal override void Startup() { }

        internal override void Render(float t, bool fire)
        {
            float e = duration > 0f ? Eases.Eval(ease, curve, Math.Min(1f, t / duration)) * duration : t;
            if (e < last) e = last;
            for (int i = 0; i < items.Count && active; i++)
            {
                Item it = items[i];
                if (it.cb != null)
                {
                    if (fire && it.at > last && it.at <= e) Call(it.cb);
                    continue;
                }
                Tween c = it.tween;
                float local = e - it.at - c.delay;
                if (local < 0f || !c.active || c.complete || DOTween.Dead(c)) continue;
                c.MoveTo(local, fire, fire);
            }
            last = e;
        }

        internal override void NextLoop() => Rewind();

        internal override void Reset()
        {
            Rewind();
            pos = 0f; done = 0; complete = false;
        }

        void Rewind()
        {
            for (int i = items.Count - 1; i >= 0; i--)
                if (items[i].tween != null && items[i].tween.started) items[i].tween.Reset();
            last = -1f;
        }

        internal override void Despawn()
        {
            if (!active) return;
            foreach (var it in items) if (it.tween != null) { it.tween.active = false; it.tween.playing = false; }
            base.Despawn();
        }
    }
}
