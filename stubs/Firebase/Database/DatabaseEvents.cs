// Stand-in for the Firebase Realtime Database event types (Firebase.Database.ValueChangedEventArgs,
// ChildChangedEventArgs, DatabaseError, DatabaseException, ServerValue).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Firebase.Database
{
    public sealed class ValueChangedEventArgs : EventArgs
    {
        public ValueChangedEventArgs(DataSnapshot snapshot)
        {
            Snapshot = snapshot;
        }

        public ValueChangedEventArgs(DatabaseError error)
        {
            DatabaseError = error;
        }

        public DataSnapshot Snapshot { get; }
        public DatabaseError DatabaseError { get; }
    }

    public sealed class ChildChangedEventArgs : EventArgs
    {
        public ChildChangedEventArgs(DataSnapshot snapshot, string previousChildName)
        {
            Snapshot = snapshot;
            PreviousChildName = previousChildName;
        }

        public ChildChangedEventArgs(DatabaseError error)
        {
            DatabaseError = error;
        }

        public DataSnapshot Snapshot { get; }
        public string PreviousChildName { get; }
        public DatabaseError DatabaseError { get; }
    }

    public sealed class DatabaseError
    {
        public DatabaseError(int code, string message, string details)
        {
            Code = code;
            Message = message;
            Details = details;
        }

        public int Code { get; }
        public string Message { get; }
        public string Details { get; }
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
