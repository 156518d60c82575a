// Stand-in for DOTween (namespace DG.Tweening): Transform.DOMove / DOScale / DOKill, Tween and Tweener with
// SetEase and OnComplete, and the Ease curves. Tweens run in scaled game time, updated once a frame from
// PlayerLoop.onLateUpdate; a tween whose target was destroyed is dropped (DOTween's safe mode).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Unset,
        Linear,
        InSine,
        OutSine,
        InOutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        InCubic,
        OutCubic,
        InOutCubic,
        InQuart,
        OutQuart,
        InOutQuart,
        InQuint,
        OutQuint,
        InOutQuint,
        InExpo,
        OutExpo,
        InOutExpo,
        InCirc,
        OutCirc,
        InOutCirc,
        InElastic,
        OutElastic,
        InOutElastic,
        InBack,
        OutBack,
        InOutBack,
        InBounce,
        OutBounce,
        InOutBounce,
        Flash,
        InFlash,
        OutFlash,
        InOutFlash,
        INTERNAL_Zero,
        INTERNAL_Custom
    }

    public abstract class Tween
    {
        public object target;
        public float duration;
        public float elapsed;
        public Ease easeType = Ease.OutQuad;
        public TweenCallback onComplete;
        internal bool started;
        internal bool killed;

        public bool IsActive() => !killed;

        public void Kill(bool complete = false)
        {
            if (killed) return;
            if (complete)
            {
                started = true;
                elapsed = duration;
                Apply(1f);
                killed = true;
                onComplete?.Invoke();
            }
            killed = true;
        }

        internal abstract void Startup();
        internal abstract void Apply(float eased);

        internal void Update(float deltaTime)
        {
            if (!started)
            {
                started = true;
                Startup();
            }
            elapsed = Mathf.Min(elapsed + deltaTime, duration);
            Apply(duration > 0f ? EaseCurve.Evaluate(easeType, elapsed / duration) : 1f);
            if (elapsed >= duration)
            {
                killed = true;
                onComplete?.Invoke();
            }
        }
    }

    public abstract class Tweener : Tween { }

    /// <summary>A tween of one value from its value at the tween's first update to the end value.</summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        readonly Func<T> getter;
        readonly Action<T> setter;
        readonly T endValue;
        readonly Func<T, T, float, T> lerp;
        T startValue;

        public ValueTweener(Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
        }

        internal override void Startup() => startValue = getter();
        internal override void Apply(float eased) => setter(lerp(startValue, endValue, eased));
    }

    internal static class TweenManager
    {
        static List<Tween> tweens = new List<Tween>();

        internal static T Add<T>(T tween) where T : Tween
        {
            // Hooked again on every new tween: PlayerLoop.Reset() clears the hook along with the scene.
            PlayerLoop.onLateUpdate -= Update;
            PlayerLoop.onLateUpdate += Update;
            tweens.Add(tween);
            return tween;
        }

        internal static List<Tween> TweensOf(object target) => tweens.Where(t => !t.killed && Equals(t.target, target)).ToList();

        static void Update()
        {
            foreach (Tween tween in tweens.ToList())
            {
                if (tween.killed) continue;
                if (tween.target is UnityEngine.Object o && !InScene(o)) tween.killed = true;
                else tween.Update(Time.deltaTime);
            }
            tweens.RemoveAll(t => t.killed);
        }

        static bool InScene(UnityEngine.Object o)
        {
            if (o == null) return false;
            Component c = o as Component;
            return c == null || PlayerLoop.RootObjects().Contains(c.transform.root.gameObject);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return TweenManager.Add(new ValueTweener<Vector3>(() => target.position, v => target.position = v, endValue, duration, Vector3.LerpUnclamped) { target = target });
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration) => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return TweenManager.Add(new ValueTweener<Vector3>(() => target.localScale, v => target.localScale = v, endValue, duration, Vector3.LerpUnclamped) { target = target });
        }

        /// <summary>Kills the tweens of this target (completing them first when complete is true); returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            List<Tween> running = TweenManager.TweensOf(target);
            foreach (Tween tween in running) tween.Kill(complete);
            return running.Count;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.easeType = ease;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    /// <summary>The easing equations (Robert Penner's, as DOTween uses them); the Flash eases and custom ones run linear here.</summary>
    internal static class EaseCurve
    {
        const float PiOver2 = Mathf.PI * 0.5f;
        const float BackOvershoot = 1.70158f;

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - Mathf.Cos(t * PiOver2);
                case Ease.OutSine: return Mathf.Sin(t * PiOver2);
                case Ease.InOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
                case Ease.InQuad: return t * t;
                case Ease.Unset:
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -2f * t * t + 4f * t - 1f;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return Pow(t - 1f, 3) + 1f;
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 0.5f * Pow(2f * t - 2f, 3) + 1f;
                case Ease.InQuart: return Pow(t, 4);
                case Ease.OutQuart: return 1f - Pow(t - 1f, 4);
                case Ease.InOutQuart: return t < 0.5f ? 8f * Pow(t, 4) : 1f - 0.5f * Pow(2f * t - 2f, 4);
                case Ease.InQuint: return Pow(t, 5);
                case Ease.OutQuint: return Pow(t - 1f, 5) + 1f;
                case Ease.InOutQuint: return t < 0.5f ? 16f * Pow(t, 5) : 0.5f * Pow(2f * t - 2f, 5) + 1f;
                case Ease.InExpo: return t == 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
                case Ease.OutExpo: return t == 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
                case Ease.InOutExpo:
                    if (t == 0f || t == 1f) return t;
                    return t < 0.5f ? 0.5f * Mathf.Pow(2f, 20f * t - 10f) : 1f - 0.5f * Mathf.Pow(2f, -20f * t + 10f);
                case Ease.InCirc: return 1f - Mathf.Sqrt(1f - t * t);
                case Ease.OutCirc: return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
                case Ease.InOutCirc: return t < 0.5f ? 0.5f * (1f - Mathf.Sqrt(1f - 4f * t * t)) : 0.5f * (Mathf.Sqrt(1f - Pow(2f * t - 2f, 2)) + 1f);
                case Ease.InElastic: return t == 0f || t == 1f ? t : -Mathf.Pow(2f, 10f * t - 10f) * Mathf.Sin((t * 10f - 10.75f) * (2f * Mathf.PI / 3f));
                case Ease.OutElastic: return t == 0f || t == 1f ? t : Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * 10f - 0.75f) * (2f * Mathf.PI / 3f)) + 1f;
                case Ease.InOutElastic:
                    if (t == 0f || t == 1f) return t;
                    float c5 = 2f * Mathf.PI / 4.5f;
                    return t < 0.5f
                        ? -0.5f * Mathf.Pow(2f, 20f * t - 10f) * Mathf.Sin((20f * t - 11.125f) * c5)
                        : 0.5f * Mathf.Pow(2f, -20f * t + 10f) * Mathf.Sin((20f * t - 11.125f) * c5) + 1f;
                case Ease.InBack: return t * t * ((BackOvershoot + 1f) * t - BackOvershoot);
                case Ease.OutBack: return 1f + (BackOvershoot + 1f) * Pow(t - 1f, 3) + BackOvershoot * Pow(t - 1f, 2);
                case Ease.InOutBack:
                    float c2 = BackOvershoot * 1.525f;
                    return t < 0.5f
                        ? 0.5f * (Pow(2f * t, 2) * ((c2 + 1f) * 2f * t - c2))
                        : 0.5f * (Pow(2f * t - 2f, 2) * ((c2 + 1f) * (t * 2f - 2f) + c2) + 2f);
                case Ease.InBounce: return 1f - OutBounce(1f - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5f ? 0.5f * (1f - OutBounce(1f - 2f * t)) : 0.5f * (1f + OutBounce(2f * t - 1f));
                case Ease.INTERNAL_Zero: return 1f;
                default: return t;
            }
        }

        static float Pow(float value, int power)
        {
            float result = 1f;
            for (int i = 0; i < power; i++) result *= value;
            return result;
        }

        static float OutBounce(float t)
        {
            const float n1 = 7.5625f, d1 = 2.75f;
            if (t < 1f / d1) return n1 * t * t;
            if (t < 2f / d1) return n1 * (t -= 1.5f / d1) * t + 0.75f;
            if (t < 2.5f / d1) return n1 * (t -= 2.25f / d1) * t + 0.9375f;
            return n1 * (t -= 2.625f / d1) * t + 0.984375f;
        }
    }
}
