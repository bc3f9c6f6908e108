// Stand-in for the Unity engine (Coroutine, YieldInstruction, WaitForSeconds): a coroutine is an
// iterator stack resumed by the frame loop on simulated time; yielding an IEnumerator runs it
// nested, yielding a Coroutine waits for it to finish.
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

        internal void Stop()
        {
            finished = true;
            stack.Clear();
            owner.coroutines.Remove(this);
        }

        // True when the thing it waits on is done (checked by the frame loop).
        internal bool IsReady()
        {
            if (finished || Time.frameCount <= yieldFrame)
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
