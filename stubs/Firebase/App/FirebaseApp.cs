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
        UnavailableDisabled,
        UnavailableInvalid,
        UnavilableMissing,
        UnavailablePermission,
        UnavailableUpdating,
        UnavailableUpdaterequired,
        UnavailableOther
    }

    public sealed class FirebaseApp
    {
        private static readonly FirebaseApp defaultInstance = new FirebaseApp();

        private FirebaseApp()
        {
        }

        public static FirebaseApp DefaultInstance
        {
            get { return defaultInstance; }
        }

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
        public FirebaseException(int errorCode, string message)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; }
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
