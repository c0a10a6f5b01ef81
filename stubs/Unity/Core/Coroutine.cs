// Stand-in for the engine's coroutines and yield instructions (engine substitute for running the scripts outside Unity).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>Waits this much unscaled time from each yield, so one instance can be yielded again.</summary>
    public class WaitForSecondsRealtime : YieldInstruction
    {
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal bool done;
        private readonly Stack<IEnumerator> stack = new();
        private int yieldFrame;
        private float resumeAt = -1;
        private bool endOfFrame;
        private Coroutine waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Ready(bool atEndOfFrame)
        {
            if (atEndOfFrame != endOfFrame) return false;
            if (waitFor != null) return waitFor.done;
            if (resumeAt >= 0) return Time.unscaledTime >= resumeAt;
            return endOfFrame || Time.frameCount > yieldFrame;
        }

        /// <summary>Runs the routine to its next yield; a yielded IEnumerator runs nested at once.</summary>
        internal void Advance()
        {
            waitFor = null; resumeAt = -1; endOfFrame = false;
            while (!done)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    done = true;
                    Debug.LogException(e);
                    return;
                }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    done = stack.Count == 0;
                    continue;
                }
                yieldFrame = Time.frameCount;
                switch (top.Current)
                {
                    case IEnumerator nested: stack.Push(nested); continue;
                    case Coroutine other: waitFor = other; break;
                    case WaitForSecondsRealtime wait: resumeAt = Time.unscaledTime + wait.waitTime; break;
                    case WaitForEndOfFrame: endOfFrame = true; break;
                }
                return;
            }
        }
    }
}
