// Stand-in for DOTween (namespace DG.Tweening): Transform.DOMove / DOScale / DOKill, Tween and Tweener with
// SetEase and OnComplete, and the Ease curves. Tweens run in scaled game time, updated once a frame from
// PlayerLoop.onLateUpdate; a tween whose target was destroyed is dropped (DOTween's safe mode).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// The shortcut extensions wrap a getter and setter of the transform in a ValueTweener and
    /// register it with TweenManager, which advances every live tween once a frame and removes
    /// killed or finished ones; SetEase and OnComplete only set fields that the next update reads.
    /// </summary>
    public delegate void TweenCallback();

    /// <summary>
    /// Only three curves exist here, unlike DOTween's Ease, which has many more.
    /// </summary>
    public enum Ease
    {
        Unset,
        Linear,
        OutQuad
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
            // The snapping argument is ignored in this stub, whereas DOTween rounds the tweened
            // values to integers when it is true.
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

    /// <summary>The easing equations (Robert Penner's, as DOTween uses them).</summary>
    internal static class EaseCurve
    {
        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.Unset:
                case Ease.OutQuad: return -t * (t - 2f);
                default: return t;
            }
        }
    }
}
