// Stand-in for the Unity engine (Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame,
// WaitUntil): a coroutine is an iterator stack resumed by the frame loop on simulated time;
// yielding an IEnumerator runs it nested, yielding a Coroutine waits for it to finish.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    // Unity's custom instructions are enumerators that keep the coroutine waiting while
    // keepWaiting is true; the coroutine runner treats them as nested routines.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !predicate(); }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object waitingOn;
        private int yieldFrame;
        private double resumeTime;
        internal bool finished;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool IsRunning(IEnumerator routine)
        {
            return !finished && stack.Contains(routine);
        }

        internal void Stop()
        {
            finished = true;
            stack.Clear();
            owner.coroutines.Remove(this);
        }

        internal bool WaitsForEndOfFrame
        {
            get { return waitingOn is WaitForEndOfFrame; }
        }

        // True when the thing it waits on is done (checked by the frame loop).
        internal bool IsReady(bool endOfFramePhase)
        {
            if (finished)
            {
                return false;
            }
            if (waitingOn is WaitForEndOfFrame)
            {
                return endOfFramePhase;
            }
            if (endOfFramePhase || Time.frameCount <= yieldFrame)
            {
                return false;
            }
            if (waitingOn is WaitForSeconds)
            {
                return World.time >= resumeTime - 1e-6;
            }
            Coroutine other = waitingOn as Coroutine;
            if (other != null)
            {
                return other.finished;
            }
            return true;
        }

        // Runs the routine until its next yield or its end.
        internal void Advance()
        {
            while (!finished && stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (finished)
                {
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                IEnumerator nested = yielded as IEnumerator;
                if (nested != null)
                {
                    stack.Push(nested);
                    continue;
                }
                waitingOn = yielded;
                yieldFrame = Time.frameCount;
                WaitForSeconds wait = yielded as WaitForSeconds;
                if (wait != null)
                {
                    resumeTime = World.time + wait.seconds;
                }
                return;
            }
            if (!finished)
            {
                Stop();
            }
        }
    }
}
