// Stand-in for the Firebase Realtime Database (Firebase.Database.DatabaseReference): a location in
// the in-memory tree and the writes to it. Writes happen at once; the returned Tasks are already
// completed and the listeners' events are queued.
using System;
using System.Threading.Tasks;

namespace Firebase.Database
{
    public sealed class DatabaseReference : Query
    {
        internal DatabaseReference(FirebaseDatabase database, string[] path)
            : base(database, path)
        {
        }

        public string Key
        {
            get { return Path.Length == 0 ? null : Path[Path.Length - 1]; }
        }

        public DatabaseReference Child(string pathString)
        {
            string[] relative = DataTree.SplitPath(pathString);
            string[] path = new string[Path.Length + relative.Length];
            Path.CopyTo(path, 0);
            relative.CopyTo(path, Path.Length);
            return new DatabaseReference(Database, path);
        }

        public Task SetValueAsync(object value)
        {
            Database.Write(Path, DataTree.Normalise(value, FirebaseDatabase.Now()));
            return Task.CompletedTask;
        }

        public Task SetRawJsonValueAsync(string jsonValue)
        {
            Database.Write(Path, DataTree.Normalise(DataTree.ParseJson(jsonValue), FirebaseDatabase.Now()));
            return Task.CompletedTask;
        }

        public Task RemoveValueAsync()
        {
            Database.Write(Path, null);
            return Task.CompletedTask;
        }

        // Runs the handler once on the current value; on Success the new value is written.
        public Task<DataSnapshot> RunTransaction(Func<MutableData, TransactionResult> transaction)
        {
            MutableData data = new MutableData(Database.Read(Path));
            TransactionResult result;
            try
            {
                result = transaction(data);
            }
            catch (Exception e)
            {
                return Task.FromException<DataSnapshot>(e);
            }
            if (result == null || result.Data == null)
            {
                return Task.FromException<DataSnapshot>(new DatabaseException("The transaction was aborted by the user."));
            }
            Database.Write(Path, result.Data.Node);
            return Task.FromResult(new DataSnapshot(this, Database.Read(Path)));
        }

        public override string ToString()
        {
            return "/" + PathText;
        }
    }
}
