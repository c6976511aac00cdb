// Stand-in for DOTween (DG.Tweening): the settings chain (SetEase/SetLoops/SetDelay/SetSpeedBased/OnStart/OnUpdate/
// OnComplete/Play/Pause), the shortcut tweens on engine objects (DOMove..., DOAnchorPos..., DOFade, DOColor, ...),
// DOKill, and DOVirtual.Float.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        // Kill is an extension, as in the library, so a null tween is ignored.
        public static void Kill(this Tween t, bool complete = false) { if (t != null) t.Kill(complete); }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; t.easeCurve = null; return t; }
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween { t.overshoot = overshoot; return t.SetEase(ease); }
        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween { t.easeCurve = animCurve; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loopType = loopType; return t.SetLoops(loops); }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetSpeedBased<T>(this T t) where T : Tween => t.SetSpeedBased(true);
        public static T SetSpeedBased<T>(this T t, bool isSpeedBased) where T : Tween { t.speedBased = isSpeedBased; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T Play<T>(this T t) where T : Tween { if (t.active && !t.complete) t.isPlaying = true; return t; }
        public static T Pause<T>(this T t) where T : Tween { t.isPlaying = false; return t; }
    }

    public static class DOVirtual
    {
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            float value = from;
            var t = new TweenerCore<float>(null, () => value, v => { value = v; onVirtualUpdate(v); }, to, duration, LerpFloat, DistanceFloat);
            t.SetStart(from);
            return t;
        }

        internal static float LerpFloat(float a, float b, float e, float raw) => a + (b - a) * e;
        internal static float DistanceFloat(float a, float b) => Math.Abs(b - a);
    }

    public static class ShortcutExtensions
    {
        static float Snap(float v, bool snapping) => snapping ? (float)Math.Round(v) : v;

        static Tweener FloatTween(object target, Func<float> getter, Action<float> setter, float endValue, float duration, bool snapping = false) =>
            new TweenerCore<float>(target, getter, v => setter(Snap(v, snapping)), endValue, duration, DOVirtual.LerpFloat, DOVirtual.DistanceFloat);

        static Tweener Vector3Tween(object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration, bool snapping = false) =>
            new TweenerCore<Vector3>(target, getter, v => setter(snapping ? new Vector3(Snap(v.x, true), Snap(v.y, true), Snap(v.z, true)) : v),
                endValue, duration, (a, b, e, raw) => Vector3.LerpUnclamped(a, b, e), Vector3.Distance);

        static Tweener JumpTween(object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping)
        {
            if (numJumps < 1) numJumps = 1;
            return new TweenerCore<Vector3>(target, getter, v => setter(snapping ? new Vector3(Snap(v.x, true), Snap(v.y, true), Snap(v.z, true)) : v),
                endValue, duration, (a, b, e, raw) =>
                {
                    float f = raw >= 1f ? 0f : raw * numJumps - (float)Math.Floor(raw * numJumps);
                    return Vector3.LerpUnclamped(a, b, e) + new Vector3(0f, jumpPower * 4f * f * (1f - f), 0f);
                }, Vector3.Distance);
        }

        // Transform
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            Vector3Tween(target, () => target.position, v => target.position = v, endValue, duration, snapping);

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            FloatTween(target, () => target.position.x, x => { Vector3 p = target.position; p.x = x; target.position = p; }, endValue, duration, snapping);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            FloatTween(target, () => target.position.y, y => { Vector3 p = target.position; p.y = y; target.position = p; }, endValue, duration, snapping);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            FloatTween(target, () => target.localPosition.x, x => { Vector3 p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration, snapping);

        /// <summary>
        /// Returns a single Tweener, where the library's DOJump returns a Sequence; JumpTween adds
        /// the hop on y itself, peaking at jumpPower halfway through each jump.
        /// </summary>
        public static Tweener DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false) =>
            JumpTween(target, () => target.position, v => target.position = v, endValue, jumpPower, numJumps, duration, snapping);

        public static Tweener DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false) =>
            JumpTween(target, () => target.localPosition, v => target.localPosition = v, endValue, jumpPower, numJumps, duration, snapping);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            Vector3Tween(target, () => target.localScale, v => target.localScale = v, new Vector3(endValue, endValue, endValue), duration);

        /// <summary>
        /// Has no RotateMode parameter, unlike the library's DORotate; each axis here turns by the
        /// shorter way round that DeltaAngle gives, so a turn from 350 to 10 degrees goes through 0
        /// (delta +20), not back through 180.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration) =>
            new TweenerCore<Vector3>(target, () => target.rotation.eulerAngles, v => target.rotation = Quaternion.Euler(v), endValue, duration,
                (a, b, e, raw) => new Vector3(a.x + DeltaAngle(a.x, b.x) * e, a.y + DeltaAngle(a.y, b.y) * e, a.z + DeltaAngle(a.z, b.z) * e),
                (a, b) => new Vector3(DeltaAngle(a.x, b.x), DeltaAngle(a.y, b.y), DeltaAngle(a.z, b.z)).magnitude);

        static float DeltaAngle(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f) d -= 360f;
            if (d < -180f) d += 360f;
            return d;
        }

        // RectTransform
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            new TweenerCore<Vector2>(target, () => target.anchoredPosition,
                v => target.anchoredPosition = snapping ? new Vector2(Snap(v.x, true), Snap(v.y, true)) : v,
                endValue, duration, (a, b, e, raw) => Vector2.LerpUnclamped(a, b, e), Vector2.Distance);

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            FloatTween(target, () => target.anchoredPosition.x, x => { Vector2 p = target.anchoredPosition; p.x = x; target.anchoredPosition = p; }, endValue, duration, snapping);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            FloatTween(target, () => target.anchoredPosition.y, y => { Vector2 p = target.anchoredPosition; p.y = y; target.anchoredPosition = p; }, endValue, duration, snapping);

        // UI and audio
        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            FloatTween(target, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration);

        public static Tweener DOColor(this Graphic target, Color endValue, float duration) =>
            new TweenerCore<Color>(target, () => target.color, c => target.color = c, endValue, duration,
                (a, b, e, raw) => new Color(a.r + (b.r - a.r) * e, a.g + (b.g - a.g) * e, a.b + (b.b - a.b) * e, a.a + (b.a - a.a) * e),
                (a, b) => (float)Math.Sqrt((b.r - a.r) * (b.r - a.r) + (b.g - a.g) * (b.g - a.g) + (b.b - a.b) * (b.b - a.b) + (b.a - a.a) * (b.a - a.a)));

        public static Tweener DOFillAmount(this Image target, float endValue, float duration) =>
            FloatTween(target, () => target.fillAmount, v => target.fillAmount = v, Mathf.Clamp01(endValue), duration);

        public static Tweener DOFade(this AudioSource target, float endValue, float duration) =>
            FloatTween(target, () => target.volume, v => target.volume = v, Mathf.Clamp01(endValue), duration);

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}
