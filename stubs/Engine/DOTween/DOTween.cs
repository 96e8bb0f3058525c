// Stand-in for DOTween (DG.Tweening): tweens of transforms and values that run on the engine's frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);

    // Order: Unset, Linear, then In/Out/InOut for each family (see Tween.Eval).
    public enum Ease
    {
        /// <summary>
        /// Unlike DOTween's own enum, this one stops at InOutBounce and has no Flash eases, so
        /// every value after Linear falls into a family of three for Eval.
        /// </summary>
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce
    }

    public enum RotateMode { Fast, FastBeyond360 }

    /// <summary>
    /// Unlike DOTween's Tween, this one has no loops, delays or Kill; it ends only by finishing or
    /// by its target being destroyed.
    /// </summary>
    public abstract class Tween
    {
        public TweenCallback onComplete;
        internal Ease ease = Ease.OutQuad;          // DOTween's default ease
        internal float duration;
        internal double elapsed;
        internal object target;                     // a UnityEngine.Object for shortcuts, null for DOTween.To
        internal bool started, dead;
        internal Func<Action<float>> startup;       // reads the start value; returns the setter for an eased progress (1 = end exactly)
        Action<float> apply;

        // Eased progress for t in [0,1]; In-curves are defined, Out and InOut are derived from them.
        internal static float Eval(Ease e, float t)
        {
            if (e == Ease.Unset) e = Ease.OutQuad;
            if (e == Ease.Linear) return t;
            int fam = ((int)e - 2) / 3, kind = ((int)e - 2) % 3;
            if (kind == 0) return In(fam, t);
            if (kind == 1) return 1 - In(fam, 1 - t);
            return t < 0.5f ? In(fam, 2 * t) / 2 : 1 - In(fam, 2 - 2 * t) / 2;
        }

        static float In(int fam, float t)
        {
            double x = t;
            switch (fam)
            {
                case 0: return (float)(1 - Math.Cos(x * Math.PI / 2));
                case 1: case 2: case 3: case 4: return (float)Math.Pow(x, fam + 1);
                case 5: return t <= 0 ? 0 : (float)Math.Pow(2, 10 * (x - 1));
                case 6: return (float)(1 - Math.Sqrt(Math.Max(0, 1 - x * x)));
                case 7: return t <= 0 || t >= 1 ? t : (float)(-Math.Pow(2, 10 * (x - 1)) * Math.Sin((x - 1.075) * 2 * Math.PI / 0.3));
                case 8: return (float)(x * x * (2.70158 * x - 1.70158));
                default: return 1 - BounceOut(1 - t);
            }
        }

        static float BounceOut(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1 / d) return n * t * t;
            if (t < 2 / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d; return n * t * t + 0.984375f;
        }

        internal bool TargetGone { get { var o = target as UnityEngine.Object; return target != null && o == null; } }

        // One frame; sets dead once finished (or its target is destroyed).
        internal void Step(float dt)
        {
            if (TargetGone) { dead = true; return; }
            if (!started) { started = true; apply = startup(); }
            elapsed += dt;
            if (elapsed < duration - 1e-6) { apply(Eval(ease, (float)(elapsed / duration))); return; }  // float steps may fall a hair short
            apply(1f);
            dead = true;
            var cb = onComplete;
            if (cb != null) Host.Guard(() => cb());  // DORestart inside the callback revives the tween
        }

        internal void Restart()
        {
            elapsed = 0; dead = false;
            if (started && !TargetGone) apply(0f);
        }
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            Host.Tick += Update;
            Host.Resetting += () => tweens.Clear();
        }

        static void Update()
        {
            float dt = Time.deltaTime;
            foreach (var t in tweens.ToArray())
                if (!t.dead)
                {
                    try { t.Step(dt); }
                    catch (Exception e) { t.dead = true; Host.Report(e); }
                }
            tweens.RemoveAll(t => t.dead);
        }

        internal static Tweener Add(object target, float duration, Func<Action<float>> startup)
        {
            var t = new Tweener { target = target, duration = Math.Max(0, duration), startup = startup };
            tweens.Add(t);
            return t;
        }

        internal static int Restart(object target)
        {
            int n = 0;
            foreach (var t in tweens)
                if (t.target == target) { t.Restart(); n++; }
            return n;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Add(null, duration, () =>
            {
                float a = getter();
                return p => setter(p == 1f ? endValue : a + (endValue - a) * p);
            });
        }
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// Only the ease is taken. DOTween's overloads that also set overshoot, amplitude or period
        /// are absent, so Back and Elastic keep the fixed curves in Eval.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }
}
