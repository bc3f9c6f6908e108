// Stand-in for the Firebase Realtime Database event types (Firebase.Database.ValueChangedEventArgs,
// ChildChangedEventArgs, DatabaseError, DatabaseException, ServerValue).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Firebase.Database
{
    // The in-memory database never fails, so DatabaseError is always null.
    public sealed class ValueChangedEventArgs : EventArgs
    {
        public ValueChangedEventArgs(DataSnapshot snapshot)
        {
            Snapshot = snapshot;
        }

        public DataSnapshot Snapshot { get; }
        public DatabaseError DatabaseError { get; }
    }

    public sealed class ChildChangedEventArgs : EventArgs
    {
        public ChildChangedEventArgs(DataSnapshot snapshot)
        {
            Snapshot = snapshot;
        }

        public DataSnapshot Snapshot { get; }
        public DatabaseError DatabaseError { get; }
    }

    public sealed class DatabaseError
    {
        public string Message { get; }
    }

    public class DatabaseException : Exception
    {
        public DatabaseException(string message)
            : base(message)
        {
        }
    }

    public static class ServerValue
    {
        // Replaced by the time of the write (ms since 1970) wherever it appears in a written value.
        public static readonly object Timestamp = new ReadOnlyDictionary<string, object>(new Dictionary<string, object> { { ".sv", "timestamp" } });
    }
}
