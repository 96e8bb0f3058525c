// Stand-in for DOTween's shortcut extensions (DG.Tweening): DO* tweens on a Transform, and DORestart.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static float L(float a, float b, float p) { return p == 1f ? b : a + (b - a) * p; }
        static Vector3 L(Vector3 a, Vector3 b, float p) { return new Vector3(L(a.x, b.x, p), L(a.y, b.y, p), L(a.z, b.z, p)); }
        static float Snap(float v, bool snapping) { return snapping ? (float)Math.Round(v) : v; }

        // Tweens the axes in `mask` (x, y, z) of a Vector3 property; the other axes keep their current values.
        static Tweener V3(Transform t, float d, Func<Vector3> get, Action<Vector3> set, Vector3 end, bool[] mask, bool snapping = false)
        {
            return DOTween.Add(t, d, () =>
            {
                Vector3 a = get();
                return p =>
                {
                    Vector3 v = get(), w = L(a, end, p);
                    for (int i = 0; i < 3; i++) if (mask[i]) v[i] = Snap(w[i], snapping);
                    set(v);
                };
            });
        }

        static readonly bool[] XYZ = { true, true, true }, X = { true, false, false }, Y = { false, true, false };

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        {
            return V3(t, duration, () => t.localPosition, v => t.localPosition = v, endValue, XYZ, snapping);
        }

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false)
        {
            return V3(t, duration, () => t.localPosition, v => t.localPosition = v, new Vector3(endValue, 0, 0), X, snapping);
        }

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false)
        {
            return V3(t, duration, () => t.localPosition, v => t.localPosition = v, new Vector3(0, endValue, 0), Y, snapping);
        }

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            return V3(t, duration, () => t.localScale, v => t.localScale = v, endValue, XYZ);
        }

        public static Tweener DOScaleY(this Transform t, float endValue, float duration)
        {
            return V3(t, duration, () => t.localScale, v => t.localScale = v, new Vector3(0, endValue, 0), Y);
        }

        // Shakes the scale by `punch`, `vibrato` times, dying out; ends exactly where it began.
        // elasticity (0..1) is how far it swings back past the start.
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            float el = Mathf.Clamp01(elasticity);
            return DOTween.Add(t, duration, () =>
            {
                Vector3 a = t.localScale;
                return p =>
                {
                    if (p == 1f) { t.localScale = a; return; }
                    float s = (float)Math.Sin(Math.PI * Math.Max(1, vibrato) * p);
                    if (s < 0) s *= el;
                    t.localScale = a + punch * (s * (1 - p));
                };
            }).SetEase(Ease.Linear);
        }

        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rot(t, duration, () => t.eulerAngles, q => t.rotation = q, endValue, mode);
        }

        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rot(t, duration, () => t.localEulerAngles, q => t.localRotation = q, endValue, mode);
        }

        // Interpolates Euler angles. Fast turns each axis the short way (at most 180 degrees);
        // FastBeyond360 goes all the way from the start angles to the end angles.
        static Tweener Rot(Transform t, float d, Func<Vector3> get, Action<Quaternion> set, Vector3 end, RotateMode mode)
        {
            return DOTween.Add(t, d, () =>
            {
                Vector3 a = get(), b = end;
                if (mode == RotateMode.Fast)
                    for (int i = 0; i < 3; i++)
                    {
                        float delta = Mathf.Repeat(end[i] - a[i] + 180f, 360f) - 180f;
                        b[i] = a[i] + delta;
                    }
                return p => set(Quaternion.Euler(p == 1f ? end : L(a, b, p)));
            });
        }

        // Replays every live tween of this target from its start value; returns how many.
        public static int DORestart(this Component target, bool includeDelay = true)
        {
            return DOTween.Restart(target);
        }
    }
}
