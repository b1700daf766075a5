// Stand-in for RAGE Plugin Hook's fibers: a fiber started during a tick runs to its end after
// that tick. Wait returns at once, and WaitUntil returns once its condition holds.
using System;
using System.Collections.Generic;

namespace Rage
{
    public static class GameFiber
    {
        private static readonly Queue<Action> fibers = new Queue<Action>();

        public static void StartNew(Action action)
        {
            fibers.Enqueue(action);
        }

        public static void Wait(int milliseconds)
        {
        }

        public static void WaitUntil(Func<bool> condition)
        {
            while (!condition())
            {
            }
        }

        /// <summary>
        /// Runs every fiber started so far to its end; the host calls it after each tick.
        /// </summary>
        public static void RunFibers()
        {
            while (fibers.Count > 0)
            {
                fibers.Dequeue()();
            }
        }
    }
}
