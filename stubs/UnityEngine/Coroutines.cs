// Stands in for Unity's coroutine types: Coroutine, YieldInstruction, WaitForSeconds and WaitUntil (run by EngineLoop).
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// <summary>
    /// Resumes the coroutine once this many virtual seconds have passed.
    /// </summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// Resumes the coroutine on the first frame the predicate is true.
    /// </summary>
    public sealed class WaitUntil
    {
        internal readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }
    }

    /// <summary>
    /// A running routine of a MonoBehaviour.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal bool finished;

        // What it waits for since frame waitFrame (it never resumes in that same frame).
        private int waitFrame;
        private double wakeTime = double.NegativeInfinity;
        private Func<bool> until;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            root = routine;
        }

        internal void Stop()
        {
            finished = true;
        }

        /// <summary>
        /// True when it would go on at frame `frame` at virtual time `time`.
        /// </summary>
        internal bool IsDue(int frame, double time)
        {
            if (frame <= waitFrame) return false;
            if (until != null) return until();
            return time >= wakeTime - 1e-9;
        }

        /// <summary>
        /// Wake-up time of a WaitForSeconds, or null when it waits for something else.
        /// </summary>
        internal double? WakeTime
        {
            get { return until == null && !double.IsNegativeInfinity(wakeTime) ? wakeTime : (double?)null; }
        }

        /// <summary>
        /// Runs until the next yield (or the end). An exception is logged and ends the coroutine, as in
        /// Unity.
        /// </summary>
        internal void Resume()
        {
            until = null;
            wakeTime = double.NegativeInfinity;
            bool moved;
            try
            {
                moved = root.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                finished = true;
                return;
            }
            if (finished) return;
            if (!moved)
            {
                finished = true;
                return;
            }

            waitFrame = EngineLoop.FrameCount;
            object yielded = root.Current;
            if (yielded is WaitForSeconds wait)
            {
                wakeTime = EngineLoop.Now + wait.seconds;
                return;
            }
            if (yielded is WaitUntil waitUntil)
            {
                until = waitUntil.predicate;
                return;
            }
            // null (or anything else): the next frame.
        }
    }
}
