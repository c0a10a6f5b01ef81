// Stand-in for DOTween's tweens and sequences (engine substitute for running the scripts outside Unity).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only four of DOTween's many eases exist here; as in DOTween, a tween defaults to OutQuad and
    /// a sequence to Linear.
    /// </summary>
    public enum Ease
    {
        Linear,
        InQuad,
        OutQuad,
        InOutQuad
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public static class DOTween
    {
        // Top-level tweens; a tween added to a sequence leaves this list and is played by its sequence.
        private static readonly List<Tween> running = new List<Tween>();

        public static Sequence Sequence() => new Sequence();

        internal static void Add(Tween tween) => running.Add(tween);

        internal static void Remove(Tween tween) => running.Remove(tween);

        // Called by the engine once a frame, after coroutines and continuations.
        internal static void Step(float deltaTime, float unscaledDeltaTime)
        {
            foreach (Tween tween in running.ToArray())
            {
                if (!tween.active)
                {
                    continue;
                }
                if (tween.TargetGone)
                {
                    tween.Deactivate();
                    continue;
                }
                tween.Advance(tween.unscaled ? unscaledDeltaTime : deltaTime, true);
            }
        }

        // Called by Engine.Reset: every tween is dropped without completing.
        internal static void Clear()
        {
            foreach (Tween tween in running.ToArray())
            {
                tween.Deactivate();
            }
            running.Clear();
        }

        internal static void Invoke(TweenCallback callback)
        {
            if (callback != null)
            {
                Engine.Guard(() => callback());
            }
        }
    }

    public abstract class Tween
    {
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool unscaled;
        internal TweenCallback onComplete;
        internal Sequence owner;
        internal bool rendered;
        private int loop;
        private float local;
        private bool passStarted;

        internal Tween()
        {
            active = true;
            DOTween.Add(this);
        }

        // True until the tween completes or is killed.
        public bool active { get; private set; }

        // One run counts when nested in a sequence, even if the loops are endless.
        internal float TotalDuration => duration * Math.Max(loops, 1);

        internal virtual bool TargetGone => false;

        internal abstract void RenderAt(float time);

        internal virtual void Fire(float from, float to, bool backward, bool includeStart)
        {
        }

        internal virtual void Deactivate()
        {
            active = false;
            DOTween.Remove(this);
        }

        private bool Backward(int loopIndex) => loopType == LoopType.Yoyo && loopIndex % 2 == 1;

        internal float Eased(float time)
        {
            if (ease == Ease.Linear || duration <= 0)
            {
                return time;
            }
            float f = time / duration;
            switch (ease)
            {
                case Ease.InQuad:
                    f = f * f;
                    break;
                case Ease.OutQuad:
                    f = f * (2 - f);
                    break;
                default:
                    f = f < 0.5f ? 2 * f * f : 1 - 2 * (1 - f) * (1 - f);
                    break;
            }
            return f * duration;
        }

        // Plays dt seconds: renders each loop pass that is crossed and fires the callbacks passed.
        internal void Advance(float dt, bool callbacks)
        {
            while (active)
            {
                float from = local, to = Math.Min(local + dt, duration);
                dt -= to - from;
                bool backward = Backward(loop);
                bool includeStart = !passStarted && (loop == 0 || loopType == LoopType.Restart);
                local = to;
                passStarted = true;
                float a = Eased(backward ? duration - from : from), b = Eased(backward ? duration - to : to);
                RenderAt(b);
                if (callbacks)
                {
                    Fire(a, b, backward, includeStart);
                }
                if (!active || local < duration)
                {
                    return;
                }
                loop++;
                local = 0;
                passStarted = false;
                if (duration <= 0 || loops >= 0 && loop >= loops)
                {
                    Deactivate();
                    if (callbacks)
                    {
                        DOTween.Invoke(onComplete);
                    }
                    return;
                }
                if (dt <= 0)
                {
                    return;
                }
            }
        }

        // Shows the nested tween at a time of its whole run (0..TotalDuration), without callbacks.
        internal void Seek(float time)
        {
            int k = duration <= 0 ? 0 : Math.Min((int)(time / duration), Math.Max(loops, 1) - 1);
            float t = Math.Clamp(time - k * duration, 0, duration);
            rendered = true;
            RenderAt(Eased(Backward(k) ? duration - t : t));
        }

        // Runs to the end of the last loop (endless loops: of the current one).
        internal void CompleteNow(bool callbacks)
        {
            if (!active || owner != null)
            {
                return;
            }
            if (loops < 0)
            {
                loops = loop + 1;
            }
            Advance(float.PositiveInfinity, callbacks);
        }
    }

    public class Tweener : Tween
    {
        private readonly UnityEngine.Object target;
        private readonly Action capture;
        private readonly Action<float> apply;
        private bool captured;

        // capture reads the start value (at the first rendered frame); apply sets the value at an eased fraction.
        internal Tweener(UnityEngine.Object target, float duration, Action capture, Action<float> apply)
        {
            this.target = target;
            this.duration = Math.Max(duration, 0);
            this.capture = capture;
            this.apply = apply;
        }

        internal override bool TargetGone => !target;

        internal override void RenderAt(float time)
        {
            if (!captured)
            {
                capture();
                captured = true;
            }
            apply(duration <= 0 ? 1 : time / duration);
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<(float at, Tween tween)> items = new List<(float at, Tween tween)>();
        private readonly List<(float at, TweenCallback callback)> callbacks = new List<(float at, TweenCallback callback)>();
        private float lastStart;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        internal void Insert(Tween tween, bool join)
        {
            if (tween == null || tween == this || tween.owner != null || !tween.active)
            {
                return;
            }
            float at = join ? lastStart : duration;
            tween.owner = this;
            DOTween.Remove(tween);
            items.Add((at, tween));
            lastStart = at;
            duration = Math.Max(duration, at + tween.TotalDuration);
        }

        internal void AddInterval(float interval) => duration += Math.Max(interval, 0);

        internal void AddCallback(TweenCallback callback) => callbacks.Add((duration, callback));

        internal override bool TargetGone => items.Exists(item => item.tween.TargetGone);

        internal override void RenderAt(float time)
        {
            foreach ((float at, Tween tween) in items)
            {
                if (tween.active && (time >= at || tween.rendered))
                {
                    // A nested tween is only shown through Seek, and Advance runs only for
                    // top-level tweens, so a nested tween's own OnComplete never fires here, while
                    // DOTween does call the callbacks of nested tweens.
                    tween.Seek(Math.Clamp(time - at, 0, tween.TotalDuration));
                }
            }
        }

        // Forward: callbacks in (from, to], and at from when a pass starts; backward: in [to, from).
        internal override void Fire(float from, float to, bool backward, bool includeStart)
        {
            int count = callbacks.Count;
            for (int n = 0; n < count && active; n++)
            {
                (float at, TweenCallback callback) = callbacks[backward ? count - 1 - n : n];
                bool hit = backward ? at >= to && at < from : at > from && at <= to || includeStart && at == from;
                if (hit)
                {
                    DOTween.Invoke(callback);
                }
            }
        }

        internal override void Deactivate()
        {
            base.Deactivate();
            foreach ((float _, Tween tween) in items)
            {
                tween.Deactivate();
            }
        }
    }
}
