// Stand-in for DOTween (DG.Tweening): the DOTween entry points, Ease/LoopType, the callbacks, and the manager that
// advances every running tween by Time.deltaTime from a hidden DontDestroyOnLoad object (made again when destroyed;
// all tweens dropped on Engine.Resetting). As in the library's safe mode, a tween that throws is killed with a warning.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    public enum LoopType { Restart, Yoyo, Incremental }

    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce
    }

    public static class DOTween
    {
        /// <summary>
        /// Takes no settings and returns nothing, unlike the library's Init, which takes recycling,
        /// safe-mode and log options and returns an object for further settings.
        /// </summary>
        public static void Init() => TweenManager.EnsureRunner();

        public static Sequence Sequence() => new Sequence();

        /// <summary>
        /// Only a tween's target is matched here; the library's Kill also kills tweens whose id,
        /// set with SetId, equals targetOrId.
        /// </summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            foreach (Tween t in TweenManager.tweens.ToArray())
            {
                if (!t.active || !(ReferenceEquals(t.target, targetOrId) || (t.target != null && t.target.Equals(targetOrId)))) continue;
                t.Kill(complete);
                count++;
            }
            return count;
        }
    }

    internal static class TweenManager
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent runner;

        static TweenManager()
        {
            Engine.Resetting += () =>
            {
                foreach (Tween t in tweens) t.active = false;
                tweens.Clear();
                runner = null;
            };
        }

        internal static void EnsureRunner()
        {
            if (runner != null) return;
            var go = new GameObject("[DOTween]");
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<DOTweenComponent>();
        }

        internal static void Add(Tween t)
        {
            tweens.Add(t);
            EnsureRunner();
        }

        internal static void Remove(Tween t) => tweens.Remove(t);

        internal static void Update(float deltaTime)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || t.inSequence) continue;
                try { t.Advance(deltaTime); }
                catch (Exception e) { Debug.LogWarning("DOTween: an error inside a tween was taken care of, the tween is killed: " + e); t.KillQuietly(); }
            }
        }
    }

    public class DOTweenComponent : MonoBehaviour
    {
        void Update() => TweenManager.Update(Time.deltaTime);
    }

    internal static class Easing
    {
        const float PI = (float)Math.PI;

        static float Pow(float f, float p) => (float)Math.Pow(f, p);

        internal static float Evaluate(Ease ease, float t, float s)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * PI / 2f);
                case Ease.OutSine: return (float)Math.Sin(t * PI / 2f);
                case Ease.InOutSine: return -((float)Math.Cos(PI * t) - 1f) / 2f;
                case Ease.InQuad: return In(t, 2);
                case Ease.Unset:
                case Ease.OutQuad: return Out(t, 2);
                case Ease.InOutQuad: return InOut(t, 2);
                case Ease.InCubic: return In(t, 3);
                case Ease.OutCubic: return Out(t, 3);
                case Ease.InOutCubic: return InOut(t, 3);
                case Ease.InQuart: return In(t, 4);
                case Ease.OutQuart: return Out(t, 4);
                case Ease.InOutQuart: return InOut(t, 4);
                case Ease.InQuint: return In(t, 5);
                case Ease.OutQuint: return Out(t, 5);
                case Ease.InOutQuint: return InOut(t, 5);
                case Ease.InExpo: return t <= 0f ? 0f : Pow(2f, 10f * t - 10f);
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - Pow(2f, -10f * t);
                case Ease.InOutExpo: return t <= 0f ? 0f : t >= 1f ? 1f : t < 0.5f ? Pow(2f, 20f * t - 10f) / 2f : (2f - Pow(2f, -20f * t + 10f)) / 2f;
                case Ease.InCirc: return 1f - (float)Math.Sqrt(1f - t * t);
                case Ease.OutCirc: return (float)Math.Sqrt(1f - (t - 1f) * (t - 1f));
                case Ease.InOutCirc: return t < 0.5f ? (1f - (float)Math.Sqrt(1f - 4f * t * t)) / 2f : ((float)Math.Sqrt(1f - Pow(-2f * t + 2f, 2f)) + 1f) / 2f;
                // The elastic eases here ignore s, while the library uses the overshoot value as
                // their amplitude and also takes a period.
                case Ease.InElastic: return t <= 0f ? 0f : t >= 1f ? 1f : -Pow(2f, 10f * t - 10f) * (float)Math.Sin((t * 10f - 10.75f) * 2f * PI / 3f);
                case Ease.OutElastic: return t <= 0f ? 0f : t >= 1f ? 1f : Pow(2f, -10f * t) * (float)Math.Sin((t * 10f - 0.75f) * 2f * PI / 3f) + 1f;
                case Ease.InOutElastic: return t < 0.5f ? Evaluate(Ease.InElastic, t * 2f, s) / 2f : 0.5f + Evaluate(Ease.OutElastic, t * 2f - 1f, s) / 2f;
                case Ease.InBack: return (s + 1f) * t * t * t - s * t * t;
                case Ease.OutBack: return 1f + (s + 1f) * Pow(t - 1f, 3f) + s * Pow(t - 1f, 2f);
                case Ease.InOutBack: return t < 0.5f ? Evaluate(Ease.InBack, t * 2f, s * 1.525f) / 2f : 0.5f + Evaluate(Ease.OutBack, t * 2f - 1f, s * 1.525f) / 2f;
                case Ease.InBounce: return 1f - Bounce(1f - t);
                case Ease.OutBounce: return Bounce(t);
                case Ease.InOutBounce: return t < 0.5f ? (1f - Bounce(1f - 2f * t)) / 2f : (1f + Bounce(2f * t - 1f)) / 2f;
                default: return t;
            }
        }

        static float In(float t, int p) => Pow(t, p);
        static float Out(float t, int p) => 1f - Pow(1f - t, p);
        static float InOut(float t, int p) => t < 0.5f ? Pow(2f, p - 1) * Pow(t, p) : 1f - Pow(-2f * t + 2f, p) / 2f;

        static float Bounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1f / d) return n * t * t;
            if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }
    }
}
