// Stand-in for the Firebase Unity SDK core (Firebase.FirebaseApp, DependencyStatus, FirebaseException):
// every Firebase service here runs in memory, so the dependencies are always available.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available,
        UnavailableOther = 7
    }

    public static class FirebaseApp
    {
        public static DependencyStatus CheckDependencies()
        {
            return DependencyStatus.Available;
        }

        public static Task FixDependenciesAsync()
        {
            return Task.CompletedTask;
        }
    }

    public class FirebaseException : Exception
    {
        public FirebaseException(string message)
            : base(message)
        {
        }
    }

    // Queues work on the scheduler of the caller (the engine's single thread), as the SDK
    // delivers callbacks later on the main thread.
    internal static class MainThreadQueue
    {
        public static void Run(Action action)
        {
            Task.Factory.StartNew(action, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Current);
        }
    }
}
