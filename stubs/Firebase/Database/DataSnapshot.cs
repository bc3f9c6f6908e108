// Stand-in for the Firebase Realtime Database (Firebase.Database.DataSnapshot): an unchanging view
// of one node of the in-memory tree at the time it was read.
using System.Collections.Generic;

namespace Firebase.Database
{
    public sealed class DataSnapshot
    {
        private readonly object node;

        internal DataSnapshot(DatabaseReference reference, object node)
        {
            Reference = reference;
            this.node = node;
        }

        public DatabaseReference Reference { get; }

        public string Key
        {
            get { return Reference.Key; }
        }

        // A fresh copy each time: long, double, string, bool, Dictionary<string, object>,
        // List<object>, or null when nothing is there.
        public object Value
        {
            get { return DataTree.Copy(node); }
        }

        public bool Exists
        {
            get { return node != null; }
        }

        public bool HasChildren
        {
            get { return DataTree.ChildCount(node) > 0; }
        }

        public long ChildrenCount
        {
            get { return DataTree.ChildCount(node); }
        }

        public IEnumerable<DataSnapshot> Children
        {
            get
            {
                List<DataSnapshot> children = new List<DataSnapshot>();
                foreach (KeyValuePair<string, object> child in DataTree.Children(node))
                {
                    children.Add(new DataSnapshot(Reference.Child(child.Key), child.Value));
                }
                return children;
            }
        }

        public DataSnapshot Child(string path)
        {
            DatabaseReference child = Reference.Child(path);
            return new DataSnapshot(child, DataTree.Get(node, DataTree.SplitPath(path)));
        }

        public string GetRawJsonValue()
        {
            return DataTree.ToJson(node);
        }
    }
}
