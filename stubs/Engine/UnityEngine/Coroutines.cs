// Stand-in for Unity's coroutine types (UnityEngine): YieldInstruction, WaitForSeconds, WaitForEndOfFrame,
// CustomYieldInstruction, AsyncOperation and Coroutine (run by Host.Frame).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    // A coroutine that yields one waits while keepWaiting is true.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    // A coroutine that yields one waits until isDone.
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>(); // nested IEnumerators run as sub-coroutines
        internal object wait;      // what the coroutine last yielded
        internal int readyFrame;   // earliest frame it may resume
        internal double until;     // WaitForSeconds: simulated time to resume at
        internal bool done, eof;

        internal bool Ready()
        {
            if (Time.frameCount < readyFrame) return false;
            try
            {
                switch (wait)
                {
                    case WaitForSeconds _: return Host.time >= until - 1e-6;
                    case CustomYieldInstruction y: return !y.keepWaiting;
                    case AsyncOperation a: return a.isDone;
                    case Coroutine c: return c.done;
                    default: return true;
                }
            }
            catch (Exception e) { Host.Report(e); return true; }
        }
    }
}
