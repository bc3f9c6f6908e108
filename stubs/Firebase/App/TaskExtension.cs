// Stand-in for Firebase.Extensions (Firebase Unity SDK): ContinueWithOnMainThread. The engine's
// frames run on one thread under TaskScheduler.Current, so continuing there is continuing on
// the main thread.
using System;
using System.Threading.Tasks;

namespace Firebase.Extensions
{
    public static class TaskExtension
    {
        public static Task ContinueWithOnMainThread(this Task task, Action<Task> continuation)
        {
            return task.ContinueWith(continuation, TaskScheduler.Current);
        }

        public static Task ContinueWithOnMainThread<T>(this Task<T> task, Action<Task<T>> continuation)
        {
            return task.ContinueWith(continuation, TaskScheduler.Current);
        }

        public static Task<TResult> ContinueWithOnMainThread<TResult>(this Task task, Func<Task, TResult> continuation)
        {
            return task.ContinueWith(continuation, TaskScheduler.Current);
        }

        public static Task<TResult> ContinueWithOnMainThread<T, TResult>(this Task<T> task, Func<Task<T>, TResult> continuation)
        {
            return task.ContinueWith(continuation, TaskScheduler.Current);
        }
    }
}
