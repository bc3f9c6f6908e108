// Stand-in for the Firebase Realtime Database transactions (Firebase.Database.MutableData,
// TransactionResult): the handler edits a private copy of the node, written back on Success.
namespace Firebase.Database
{
    public sealed class MutableData
    {
        internal MutableData(object node)
        {
            Node = node;
        }

        public object Value
        {
            get { return DataTree.Copy(Node); }
            set { Node = DataTree.Normalise(value, FirebaseDatabase.Now()); }
        }

        // The edited node.
        internal object Node { get; private set; }
    }

    public sealed class TransactionResult
    {
        private TransactionResult(MutableData data)
        {
            Data = data;
        }

        internal MutableData Data { get; }

        public static TransactionResult Success(MutableData resultData)
        {
            return new TransactionResult(resultData);
        }
    }
}
