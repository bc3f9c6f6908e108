// Stand-in for Firebase Cloud Storage (Firebase.Storage.FirebaseStorage, StorageReference,
// StorageMetadata, StorageException): files are byte arrays kept in memory by path. Downloads
// fail for a missing file or one larger than the caller's limit.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase.Storage
{
    public sealed class FirebaseStorage
    {
        private static FirebaseStorage defaultInstance;

        internal readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();

        private FirebaseStorage()
        {
        }

        public static FirebaseStorage DefaultInstance
        {
            get
            {
                if (defaultInstance == null)
                {
                    defaultInstance = new FirebaseStorage();
                }
                return defaultInstance;
            }
        }

        public StorageReference RootReference
        {
            get { return new StorageReference(this, ""); }
        }

        // Stand-in control: no files.
        public static void Reset()
        {
            defaultInstance = new FirebaseStorage();
        }
    }

    public sealed class StorageReference
    {
        private readonly FirebaseStorage storage;
        private readonly string path;

        internal StorageReference(FirebaseStorage storage, string path)
        {
            this.storage = storage;
            this.path = path;
        }

        // "/" for the root, else "/dir/name".
        public string Path
        {
            get { return "/" + path; }
        }

        public StorageReference Child(string pathString)
        {
            List<string> segments = new List<string>();
            if (path.Length > 0)
            {
                segments.Add(path);
            }
            foreach (string segment in pathString.Split('/'))
            {
                if (segment.Length > 0)
                {
                    segments.Add(segment);
                }
            }
            return new StorageReference(storage, string.Join("/", segments));
        }

        public Task<StorageMetadata> PutBytesAsync(byte[] bytes)
        {
            if (bytes == null)
            {
                return Task.FromException<StorageMetadata>(new ArgumentNullException(nameof(bytes)));
            }
            if (path.Length == 0)
            {
                return Task.FromException<StorageMetadata>(new StorageException("Cannot upload to the root reference."));
            }
            storage.Files[path] = (byte[])bytes.Clone();
            // The returned metadata is empty; in the real SDK an upload's StorageMetadata
            // describes the stored object, such as its name and size.
            return Task.FromResult(new StorageMetadata());
        }

        public Task<byte[]> GetBytesAsync(long maxDownloadSizeBytes)
        {
            byte[] bytes;
            if (!storage.Files.TryGetValue(path, out bytes))
            {
                return Task.FromException<byte[]>(new StorageException("Object does not exist at location " + Path + "."));
            }
            if (bytes.Length > maxDownloadSizeBytes)
            {
                return Task.FromException<byte[]>(new StorageException("The maximum allowed size (" + maxDownloadSizeBytes
                    + " bytes) was exceeded: the object is " + bytes.Length + " bytes."));
            }
            return Task.FromResult((byte[])bytes.Clone());
        }

        public override string ToString()
        {
            return "gs://standin" + Path;
        }
    }

    public sealed class StorageMetadata
    {
    }

    public sealed class StorageException : Exception
    {
        internal StorageException(string message)
            : base(message)
        {
        }
    }
}
