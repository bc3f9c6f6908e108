// Stand-in for Firebase.Extensions (Firebase Unity SDK): ContinueWithOnMainThread runs the
// continuation on the engine's frame loop, the stand-in's main thread.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Extensions
{
    public static class TaskExtension
    {
        public static Task ContinueWithOnMainThread(this Task task, Action<Task> continuation)
        {
            return task.ContinueWith(continuation, EngineLoop.MainThreadScheduler);
        }

        public static Task ContinueWithOnMainThread<T>(this Task<T> task, Action<Task<T>> continuation)
        {
            return task.ContinueWith(continuation, EngineLoop.MainThreadScheduler);
        }
    }
}
