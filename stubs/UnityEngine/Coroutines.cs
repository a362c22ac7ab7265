// Stand-in for the Unity engine's coroutines: Coroutine, yield instructions, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// <summary>A running routine; nested IEnumerators run on its stack.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal object wait;
        internal int frame;
        internal double until;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }
    }

    /// <summary>Waits the given seconds of scaled game time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>Keeps the coroutine waiting, one frame at a time, while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    /// <summary>Waits the given seconds of unscaled time; may be yielded again.</summary>
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime;
        double until = -1;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public override bool keepWaiting
        {
            get
            {
                if (until < 0) until = Time.realNow + waitTime;
                if (Time.realNow < until) return true;
                until = -1;
                return false;
            }
        }
    }

    /// <summary>An operation that completes later; <see cref="Complete"/> marks it done and raises completed.</summary>
    public class AsyncOperation : YieldInstruction
    {
        bool done;
        Action<AsyncOperation> handlers;

        public bool isDone => done;

        /// <summary>A handler added after completion runs at once.</summary>
        public event Action<AsyncOperation> completed
        {
            add
            {
                if (done) value(this);
                else handlers += value;
            }
            remove => handlers -= value;
        }

        internal void Complete()
        {
            done = true;
            var h = handlers;
            handlers = null;
            h?.Invoke(this);
        }
    }

    internal static class Coroutines
    {
        internal static readonly List<Coroutine> all = new List<Coroutine>();

        /// <summary>Advances the routine until it waits on something or ends.</summary>
        internal static void Run(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.done = true;
                    break;
                }
                if (c.done) break;
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.wait = y;
                c.frame = Time.frameCount;
                if (y is WaitForSeconds w) c.until = Time.now + w.seconds;
                return;
            }
            // A routine waiting on this one goes on at once.
            foreach (var waiting in all.ToArray())
                if (!waiting.done && waiting.wait == c) Run(waiting);
        }

        /// <summary>After Update: goes on with the routines whose wait is over (a frame at least has passed).</summary>
        internal static void Resume()
        {
            foreach (var c in all.ToArray())
            {
                if (c.done) continue;
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) c.done = true;
                else if (Ready(c)) Run(c);
            }
            all.RemoveAll(c => c.done);
        }

        static bool Ready(Coroutine c)
        {
            if (c.frame >= Time.frameCount) return false;
            switch (c.wait)
            {
                case WaitForSeconds:
                    return Time.now >= c.until;
                case Coroutine other:
                    return other.done;
                case AsyncOperation op:
                    return op.isDone;
                default:
                    return true;
            }
        }
    }
}
