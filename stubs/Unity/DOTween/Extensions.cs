// Stand-in for DOTween's settings, control and shortcut extensions (engine substitute for running the scripts outside Unity).
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        // Places the tween after the current end of the sequence.
        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Insert(t, false);
            return s;
        }

        // Places the tween at the start of the last appended or joined one.
        public static Sequence Join(this Sequence s, Tween t)
        {
            s.Insert(t, true);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s.AddCallback(callback);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.AddInterval(interval);
            return s;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        // -1 loops for ever; 0 or 1 plays once.
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops < 0 ? -1 : Math.Max(loops, 1);
            t.loopType = loopType;
            return t;
        }

        // True: the tween runs on unscaled time (a sequence's setting also drives what it holds).
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.unscaled = isIndependentUpdate;
            return t;
        }
    }

    public static class TweenExtensions
    {
        // Jumps to the end; with callbacks the callbacks not yet passed and OnComplete run.
        public static void Complete(this Tween t, bool withCallbacks = false)
        {
            t.CompleteNow(withCallbacks);
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (complete)
            {
                t.CompleteNow(true);
            }
            if (t.active && t.owner == null)
            {
                t.Deactivate();
            }
        }

        // Tweens play from creation; this only hands the tween back.
        public static T Play<T>(this T t) where T : Tween => t;
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = default;
            return new Tweener(target, duration, () => from = target.localScale,
                f => target.localScale = Vector3.Lerp(from, endValue, f));
        }

        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10,
            float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            Vector3 from = default;
            return Shake(target, duration, ShakePath(duration, strength, vibrato, randomness, fadeOut, true, snapping),
                () => from = target.localPosition, offset => target.localPosition = from + offset);
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90, int vibrato = 10,
            float randomness = 90, bool fadeOut = true)
        {
            Quaternion from = default;
            return Shake(target, duration, ShakePath(duration, strength, vibrato, randomness, fadeOut, false, false),
                () => from = target.localRotation, offset => target.localRotation = from * Quaternion.Euler(offset));
        }

        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1, int vibrato = 10,
            float randomness = 90, bool fadeOut = true)
        {
            Vector3 from = default;
            return Shake(target, duration, ShakePath(duration, strength, vibrato, randomness, fadeOut, false, false),
                () => from = target.localScale, offset => target.localScale = from + offset);
        }

        private static Tweener Shake(Transform target, float duration, Vector3[] path, Action capture, Action<Vector3> apply)
        {
            var tweener = new Tweener(target, duration, capture, f => apply(PathAt(path, f)));
            tweener.ease = Ease.Linear;
            return tweener;
        }

        // About vibrato random offsets a second, each turned 180 +- randomness degrees from the previous one,
        // shrinking to nothing when fadeOut; the last is zero, so the shake ends on the start value.
        private static Vector3[] ShakePath(float duration, float strength, int vibrato, float randomness, bool fadeOut,
            bool flat, bool snapping)
        {
            int n = Math.Max(2, (int)(vibrato * duration));
            var path = new Vector3[n];
            float angle = UnityEngine.Random.Range(0f, 360f);
            for (int i = 0; i < n - 1; i++)
            {
                if (i > 0)
                {
                    angle += 180f + UnityEngine.Random.Range(-randomness, randomness);
                }
                float size = fadeOut ? strength * (n - 1 - i) / (n - 1) : strength;
                float a = angle * Mathf.Deg2Rad;
                float tilt = flat ? 0f : UnityEngine.Random.Range(-randomness, randomness) / 2 * Mathf.Deg2Rad;
                Vector3 v = new Vector3(Mathf.Cos(a) * Mathf.Cos(tilt), Mathf.Sin(a) * Mathf.Cos(tilt), Mathf.Sin(tilt)) * size;
                path[i] = snapping ? new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z)) : v;
            }
            return path;
        }

        // Offset at fraction f: point i is reached at (i + 1) / n, moving in straight lines from zero.
        private static Vector3 PathAt(Vector3[] path, float f)
        {
            if (f >= 1)
            {
                return Vector3.zero;
            }
            float p = Math.Max(f, 0) * path.Length;
            int i = (int)p;
            return Vector3.Lerp(i == 0 ? Vector3.zero : path[i - 1], path[i], p - i);
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float from = 0;
            return new Tweener(target, duration, () => from = target.alpha,
                f => target.alpha = from + (endValue - from) * f);
        }
    }
}
