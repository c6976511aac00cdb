// Stand-in for DOTween (DG.Tweening): Tween, Tweener and Sequence. A tween waits its delay, takes its start value
// then (or the one given by ChangeStartValue), turns a speed into a duration when speed-based, and is advanced by
// the engine's frame loop (TweenManager) with its ease, loops (Restart/Yoyo, -1 = infinite) and callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        public float timeScale = 1f;
        internal object target;
        internal float delay, duration, overshoot = 1.70158f;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve easeCurve;
        internal bool speedBased, autoKill = true, isPlaying = true, active = true, started, complete, inSequence;
        internal TweenCallback onStart, onUpdate, onComplete;
        internal float delayElapsed, elapsed;

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : delay + duration * loops;

        internal abstract void Startup();
        internal abstract void Render(float raw, bool callbacks);

        internal bool TargetGone() => target is UnityEngine.Object o && o == null;

        internal void Advance(float dt)
        {
            if (!active || !isPlaying || complete) return;
            if (TargetGone()) { KillQuietly(); return; }
            dt *= timeScale;
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
                delayElapsed = delay;
            }
            if (!started) DoStart();
            SetElapsed(elapsed + dt, true);
        }

        internal void DoStart()
        {
            started = true;
            Startup();
            Fire(onStart);
        }

        internal void SetElapsed(float to, bool callbacks)
        {
            float from = elapsed;
            elapsed = to;
            bool done = duration <= 0f || (loops >= 0 && elapsed >= duration * loops);
            if (!done && callbacks && to > from && (int)(to / duration) > (int)(from / duration))
            {
                int ended = (int)(to / duration) - 1;
                Render(loopType == LoopType.Yoyo && ended % 2 == 1 ? 0f : 1f, true);
            }
            int loop;
            float pos;
            if (done) { loop = Math.Max(loops, 1) - 1; pos = duration; }
            else { loop = (int)(elapsed / duration); pos = elapsed - loop * duration; }
            float raw = duration > 0f ? Mathf.Clamp01(pos / duration) : 1f;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) raw = 1f - raw;
            if (TargetGone()) { KillQuietly(); return; }
            Render(raw, callbacks);
            if (callbacks) Fire(onUpdate);
            if (!done || !active) return;
            complete = true;
            isPlaying = false;
            if (callbacks) Fire(onComplete);
            if (autoKill && !inSequence) Kill();
        }

        internal float Evaluate(float raw) => easeCurve != null ? easeCurve.Evaluate(raw) : Easing.Evaluate(ease, raw, overshoot);

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Debug.LogWarning("DOTween: an error inside a tween callback was taken care of: " + e); }
        }

        internal virtual void KillQuietly()
        {
            active = false;
            isPlaying = false;
            TweenManager.Remove(this);
        }

        internal void Kill(bool complete = false)
        {
            if (!active) return;
            if (complete) Complete();
            KillQuietly();
        }

        public void Complete() => Complete(true);

        /// <summary>
        /// withCallbacks is ignored in this stub: SetElapsed always runs with callbacks on, so a
        /// sequence's children fire theirs too, whereas DOTween fires a sequence's internal
        /// callbacks only when it is true.
        /// </summary>
        public void Complete(bool withCallbacks)
        {
            if (!active || complete || loops < 0) return;
            delayElapsed = delay;
            if (!started) DoStart();
            SetElapsed(duration * Math.Max(loops, 1), true);
        }

        public bool IsPlaying() => active && isPlaying;

        /// <summary>
        /// DOTween's Rewind takes includeDelay, true by default, so the delay is waited again on
        /// the next play; here there is no such argument and Goto marks the delay as already
        /// elapsed, so a replay after Rewind starts at once.
        /// </summary>
        public void Rewind() => Goto(0f);

        public void Goto(float to, bool andPlay = false)
        {
            if (!active) return;
            delayElapsed = delay;
            complete = false;
            if (!started) DoStart();
            SetElapsed(Math.Max(0f, to), false);
            if (active && !complete) isPlaying = andPlay;
        }
    }

    public abstract class Tweener : Tween
    {
        public abstract Tweener ChangeStartValue(object newStartValue, float newDuration = -1f);
    }

    internal sealed class TweenerCore<T> : Tweener
    {
        readonly Func<T> getter;
        readonly Action<T> setter;
        readonly Func<T, T, float, float, T> lerp;
        readonly Func<T, T, float> distance;
        T startValue, endValue;
        bool startSet;

        internal TweenerCore(object target, Func<T> getter, Action<T> setter, T endValue, float duration,
            Func<T, T, float, float, T> lerp, Func<T, T, float> distance)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
            this.distance = distance;
            TweenManager.Add(this);
        }

        internal void SetStart(T value)
        {
            startValue = value;
            startSet = true;
        }

        internal override void Startup()
        {
            if (!startSet) startValue = getter();
            if (speedBased) duration = duration > 0f ? distance(startValue, endValue) / duration : 0f;
        }

        internal override void Render(float raw, bool callbacks) => setter(lerp(startValue, endValue, Evaluate(raw), raw));

        public override Tweener ChangeStartValue(object newStartValue, float newDuration = -1f)
        {
            SetStart(newStartValue is T value ? value : (T)Convert.ChangeType(newStartValue, typeof(T)));
            // A newDuration of 0 is applied here, while DOTween applies newDuration only when it
            // is bigger than 0.
            if (newDuration >= 0f) duration = newDuration;
            if (started) { elapsed = 0f; complete = false; }
            return this;
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();
        float lastPosition;

        internal Sequence()
        {
            ease = Ease.Linear;
            TweenManager.Add(this);
        }

        public Sequence Append(Tween t) => Insert(duration, t);

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence Insert(float atPosition, Tween t)
        {
            TweenManager.Remove(t);
            t.inSequence = true;
            t.isPlaying = true;
            items.Add(new KeyValuePair<float, Tween>(atPosition, t));
            items.Sort((a, b) => a.Key.CompareTo(b.Key));
            duration = Math.Max(duration, atPosition + t.FullDuration);
            return this;
        }

        internal override void Startup() { }

        internal override void Render(float raw, bool callbacks)
        {
            float position = Evaluate(raw) * duration;
            if (position < lastPosition)
            {
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    Tween child = items[i].Value;
                    if (!child.started || items[i].Key > lastPosition) continue;
                    child.complete = false;
                    child.SetElapsed(Math.Max(0f, position - items[i].Key - child.delay), false);
                    child.complete = false;
                }
            }
            lastPosition = position;
            foreach (var item in items.ToArray())
            {
                Tween child = item.Value;
                float local = position - item.Key;
                if (local < 0f || !child.active || child.complete || local < child.delay) continue;
                if (child.TargetGone()) continue;
                if (!child.started) child.DoStart();
                // At the sequence's end every child ends too (the float sum of the parts may fall short of it).
                float end = child.duration * Math.Max(child.loops, 1);
                child.SetElapsed(raw >= 1f ? end : Math.Min(local - child.delay, end), callbacks);
            }
        }

        internal override void KillQuietly()
        {
            base.KillQuietly();
            foreach (var item in items) item.Value.active = false;
        }
    }
}
