// Stand-in for the Firebase Realtime Database (Firebase.Database.FirebaseDatabase): one in-memory
// JSON tree, loaded from the app's shipped data file, with the listeners attached to it. After
// each write the listeners whose data changed are queued on the caller's scheduler.
using System;
using System.Collections.Generic;
using System.IO;

namespace Firebase.Database
{
    public sealed class FirebaseDatabase
    {
        // Stand-in control: the JSON file the tree starts from (missing file: empty tree).
        public static string DataFilePath => Path.Combine(UnityEngine.EngineLoop.ResourcesRoot, "database.json");

        private static FirebaseDatabase defaultInstance;

        private readonly List<Listener> listeners = new List<Listener>();
        private object root;

        private FirebaseDatabase(object root)
        {
            this.root = root;
        }

        public static FirebaseDatabase DefaultInstance
        {
            get
            {
                if (defaultInstance == null)
                {
                    Reset();
                }
                return defaultInstance;
            }
        }

        public DatabaseReference RootReference
        {
            get { return new DatabaseReference(this, new string[0]); }
        }

        public DatabaseReference GetReference(string path)
        {
            return new DatabaseReference(this, DataTree.SplitPath(path));
        }

        // Stand-in control: a new DefaultInstance, reloaded from DataFilePath.
        public static void Reset()
        {
            object data = null;
            if (File.Exists(DataFilePath))
            {
                data = DataTree.Normalise(DataTree.ParseJson(File.ReadAllText(DataFilePath)), Now());
            }
            defaultInstance = new FirebaseDatabase(data);
        }

        /// <summary>
        /// The device's UTC clock stands in for the server's here, so ServerValue.Timestamp
        /// resolves to local time; in the real database the server fills in that value.
        /// </summary>
        internal static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        internal object Read(string[] path)
        {
            return DataTree.Get(root, path);
        }

        // Places a normalised node (null to remove) at path, then queues the events it causes.
        internal void Write(string[] path, object node)
        {
            object before = root;
            object after = DataTree.Set(root, path, 0, node);
            root = after;
            Listener[] current = listeners.ToArray();
            foreach (Listener listener in current)
            {
                if (listener.Kind != ListenerKind.Value)
                {
                    QueueChildEvents(listener, DataTree.Get(before, listener.Path), DataTree.Get(after, listener.Path));
                }
            }
            foreach (Listener listener in current)
            {
                object now = DataTree.Get(after, listener.Path);
                if (listener.Kind == ListenerKind.Value && !DataTree.Same(DataTree.Get(before, listener.Path), now))
                {
                    QueueValue(listener, now);
                }
            }
        }

        internal void AddListener(Query query, ListenerKind kind, Delegate handler)
        {
            if (handler == null)
            {
                return;
            }
            Listener listener = new Listener(query, kind, handler);
            listeners.Add(listener);
            object node = DataTree.Get(root, query.Path);
            if (kind == ListenerKind.Value)
            {
                QueueValue(listener, node);
            }
            else if (kind == ListenerKind.ChildAdded)
            {
                foreach (KeyValuePair<string, object> child in DataTree.Children(node))
                {
                    QueueChild(listener, child.Key, child.Value);
                }
            }
        }

        internal void RemoveListener(Query query, ListenerKind kind, Delegate handler)
        {
            for (int i = listeners.Count - 1; i >= 0; i--)
            {
                Listener listener = listeners[i];
                if (listener.Kind == kind && listener.PathText == query.PathText && listener.Handler.Equals(handler))
                {
                    listener.Active = false;
                    listeners.RemoveAt(i);
                    return;
                }
            }
        }

        private void QueueChildEvents(Listener listener, object before, object after)
        {
            if (DataTree.Same(before, after))
            {
                return;
            }
            Dictionary<string, object> old = new Dictionary<string, object>();
            foreach (KeyValuePair<string, object> child in DataTree.Children(before))
            {
                old[child.Key] = child.Value;
            }
            List<KeyValuePair<string, object>> now = DataTree.Children(after);
            HashSet<string> nowKeys = new HashSet<string>();
            foreach (KeyValuePair<string, object> child in now)
            {
                nowKeys.Add(child.Key);
            }
            if (listener.Kind == ListenerKind.ChildRemoved)
            {
                foreach (KeyValuePair<string, object> child in DataTree.Children(before))
                {
                    if (!nowKeys.Contains(child.Key))
                    {
                        QueueChild(listener, child.Key, child.Value);
                    }
                }
                return;
            }
            foreach (KeyValuePair<string, object> child in now)
            {
                object oldValue;
                bool existed = old.TryGetValue(child.Key, out oldValue);
                bool added = listener.Kind == ListenerKind.ChildAdded && !existed;
                bool changed = listener.Kind == ListenerKind.ChildChanged && existed && !DataTree.Same(oldValue, child.Value);
                if (added || changed)
                {
                    QueueChild(listener, child.Key, child.Value);
                }
            }
        }

        private void QueueValue(Listener listener, object node)
        {
            DataSnapshot snapshot = new DataSnapshot(new DatabaseReference(this, listener.Path), node);
            EventHandler<ValueChangedEventArgs> handler = (EventHandler<ValueChangedEventArgs>)listener.Handler;
            MainThreadQueue.Run(() =>
            {
                if (listener.Active)
                {
                    handler(listener.Sender, new ValueChangedEventArgs(snapshot));
                }
            });
        }

        private void QueueChild(Listener listener, string key, object node)
        {
            string[] path = new string[listener.Path.Length + 1];
            listener.Path.CopyTo(path, 0);
            path[path.Length - 1] = key;
            DataSnapshot snapshot = new DataSnapshot(new DatabaseReference(this, path), node);
            EventHandler<ChildChangedEventArgs> handler = (EventHandler<ChildChangedEventArgs>)listener.Handler;
            MainThreadQueue.Run(() =>
            {
                if (listener.Active)
                {
                    handler(listener.Sender, new ChildChangedEventArgs(snapshot));
                }
            });
        }

        internal enum ListenerKind
        {
            Value,
            ChildAdded,
            ChildChanged,
            ChildRemoved
        }

        private sealed class Listener
        {
            public Listener(Query query, ListenerKind kind, Delegate handler)
            {
                Sender = query;
                Path = query.Path;
                PathText = query.PathText;
                Kind = kind;
                Handler = handler;
                Active = true;
            }

            public Query Sender { get; }
            public string[] Path { get; }
            public string PathText { get; }
            public ListenerKind Kind { get; }
            public Delegate Handler { get; }
            public bool Active { get; set; }
        }
    }
}
