// Stand-in for Firebase.Unity.Editor (Firebase Unity SDK editor helpers): the database lives in
// memory, so there is no URL to point at.
namespace Firebase.Unity.Editor
{
    public static class FirebaseEditorExtensions
    {
        public static void SetEditorDatabaseUrl(this FirebaseApp app, string databaseUrl)
        {
        }
    }
}
