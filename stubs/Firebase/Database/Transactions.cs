// Stand-in for the Firebase Realtime Database transactions (Firebase.Database.MutableData,
// TransactionResult): the handler edits a private copy of the node, written back on Success.
using System.Collections.Generic;

namespace Firebase.Database
{
    public sealed class MutableData
    {
        private readonly Holder holder;
        private readonly string[] path;

        internal MutableData(string key, object node)
        {
            holder = new Holder();
            holder.Node = node;
            path = new string[0];
            Key = key;
        }

        private MutableData(Holder holder, string[] path)
        {
            this.holder = holder;
            this.path = path;
            Key = path[path.Length - 1];
        }

        public string Key { get; }

        public object Value
        {
            get { return DataTree.Copy(DataTree.Get(holder.Node, path)); }
            set { holder.Node = DataTree.Set(holder.Node, path, 0, DataTree.Normalise(value, FirebaseDatabase.Now())); }
        }

        public bool HasChildren
        {
            get { return DataTree.ChildCount(DataTree.Get(holder.Node, path)) > 0; }
        }

        public long ChildrenCount
        {
            get { return DataTree.ChildCount(DataTree.Get(holder.Node, path)); }
        }

        public IEnumerable<MutableData> Children
        {
            get
            {
                List<MutableData> children = new List<MutableData>();
                foreach (KeyValuePair<string, object> child in DataTree.Children(DataTree.Get(holder.Node, path)))
                {
                    string[] childPath = new string[path.Length + 1];
                    path.CopyTo(childPath, 0);
                    childPath[path.Length] = child.Key;
                    children.Add(new MutableData(holder, childPath));
                }
                return children;
            }
        }

        // The whole edited node, whichever child this MutableData stands for.
        internal object Node
        {
            get { return holder.Node; }
        }

        private sealed class Holder
        {
            public object Node;
        }
    }

    public sealed class TransactionResult
    {
        private TransactionResult(bool isSuccess, MutableData data)
        {
            IsSuccess = isSuccess;
            Data = data;
        }

        public bool IsSuccess { get; }

        internal MutableData Data { get; }

        public static TransactionResult Success(MutableData resultData)
        {
            return new TransactionResult(resultData != null, resultData);
        }

        public static TransactionResult Abort()
        {
            return new TransactionResult(false, null);
        }
    }
}
