// Stand-in for the Unity engine (the player loop): a single-thread frame loop with its own
// TaskScheduler, so app code and the ContinueWith continuations it queues run on one thread, in
// order, between frames. Stand-in controls for the host and tests: Run, Step, RunFrames,
// RunSeconds, Reset, ResourcesRoot, DumpScreen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public const float FrameTime = 0.05f;

        private static EngineScheduler scheduler = new EngineScheduler();
        private static bool draining;

        static EngineLoop()
        {
            ResourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");
            ResetDevice();
        }

        public static string ResourcesRoot { get; set; }

        // The frame loop's scheduler: Unity's main thread.
        internal static TaskScheduler MainThreadScheduler
        {
            get { return scheduler; }
        }

        // A fresh world: every object destroyed, time 0, new scheduler, default device state.
        public static void Reset()
        {
            // Work queued by the previous world is dropped; OnDisable/OnDestroy run on the new loop.
            scheduler = new EngineScheduler();
            draining = false;
            Run(World.DestroyAll);
            World.DestroyAll();
            Resources.ClearCache();
            ResetDevice();
        }

        private static void ResetDevice()
        {
            Input.ResetState();
            Application.ResetState();
            Random.InitState(0);
        }

        public static void Run(Action action)
        {
            Task task = new Task(action);
            task.Start(scheduler);
            Drain();
        }

        public static void Step()
        {
            Run(World.RunFrame);
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                Step();
            }
        }

        public static void RunSeconds(float seconds)
        {
            RunFrames((int)Math.Ceiling(seconds / FrameTime - 1e-4));
        }

        public static string DumpScreen()
        {
            return ScreenDump.Build();
        }

        // Runs queued tasks on the calling thread until the queue is empty. A drain already in
        // progress (a task calling Run) just leaves its work to the outer drain.
        private static void Drain()
        {
            if (draining)
            {
                return;
            }
            draining = true;
            EngineScheduler current = scheduler;
            current.loopThread = Thread.CurrentThread;
            try
            {
                Task task;
                while (current.TryDequeue(out task))
                {
                    current.Execute(task);
                    if (task.IsFaulted)
                    {
                        foreach (Exception e in task.Exception.InnerExceptions)
                        {
                            Debug.LogException(e);
                        }
                    }
                    try
                    {
                        World.ProcessPendingDestroys();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
            finally
            {
                current.loopThread = null;
                draining = false;
            }
        }
    }

    // Queue-based scheduler: tasks wait in order until the loop drains them on its own thread.
    internal sealed class EngineScheduler : TaskScheduler
    {
        private readonly Queue<Task> queue = new Queue<Task>();
        internal Thread loopThread;

        public override int MaximumConcurrencyLevel
        {
            get { return 1; }
        }

        protected override void QueueTask(Task task)
        {
            lock (queue)
            {
                queue.Enqueue(task);
            }
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            // Only the loop's own thread may run a task inline (e.g. Wait on a queued task).
            if (loopThread != Thread.CurrentThread)
            {
                return false;
            }
            return TryExecuteTask(task);
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            lock (queue)
            {
                return queue.ToArray();
            }
        }

        internal bool TryDequeue(out Task task)
        {
            lock (queue)
            {
                if (queue.Count > 0)
                {
                    task = queue.Dequeue();
                    return true;
                }
            }
            task = null;
            return false;
        }

        internal void Execute(Task task)
        {
            TryExecuteTask(task);
        }
    }
}
