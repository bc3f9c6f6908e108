// Stand-in for Firebase.Unity.Editor (Firebase Unity SDK editor helpers). The app only names the
// namespace (ChatManagers has a using for it) and calls nothing in it: the database lives in
// memory, so there is no URL to point at.
namespace Firebase.Unity.Editor
{
    public static class FirebaseEditorExtensions
    {
    }
}
