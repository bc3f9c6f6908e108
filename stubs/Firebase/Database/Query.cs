// Stand-in for the Firebase Realtime Database (Firebase.Database.Query): reads and listeners on one
// location of the in-memory tree. Handlers are kept by the database, so removing a handler from
// another reference to the same location works as in the SDK.
using System;
using System.Threading.Tasks;

namespace Firebase.Database
{
    public class Query
    {
        internal Query(FirebaseDatabase database, string[] path)
        {
            Database = database;
            Path = path;
            PathText = string.Join("/", path);
        }

        internal FirebaseDatabase Database { get; }
        internal string[] Path { get; }
        internal string PathText { get; }

        public event EventHandler<ValueChangedEventArgs> ValueChanged
        {
            add { Database.AddListener(this, FirebaseDatabase.ListenerKind.Value, value); }
            remove { Database.RemoveListener(this, FirebaseDatabase.ListenerKind.Value, value); }
        }

        public event EventHandler<ChildChangedEventArgs> ChildAdded
        {
            add { Database.AddListener(this, FirebaseDatabase.ListenerKind.ChildAdded, value); }
            remove { Database.RemoveListener(this, FirebaseDatabase.ListenerKind.ChildAdded, value); }
        }

        public event EventHandler<ChildChangedEventArgs> ChildChanged
        {
            add { Database.AddListener(this, FirebaseDatabase.ListenerKind.ChildChanged, value); }
            remove { Database.RemoveListener(this, FirebaseDatabase.ListenerKind.ChildChanged, value); }
        }

        public event EventHandler<ChildChangedEventArgs> ChildRemoved
        {
            add { Database.AddListener(this, FirebaseDatabase.ListenerKind.ChildRemoved, value); }
            remove { Database.RemoveListener(this, FirebaseDatabase.ListenerKind.ChildRemoved, value); }
        }

        public Task<DataSnapshot> GetValueAsync()
        {
            return Task.FromResult(new DataSnapshot(new DatabaseReference(Database, Path), Database.Read(Path)));
        }
    }
}
