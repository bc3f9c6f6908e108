// Stand-in for Firebase.Extensions (Firebase Unity SDK). The app only names the namespace
// (ChatManagers, EmailAuth, FacebookAuth and CloudStorageManager have a using for it) and calls
// nothing in it.
namespace Firebase.Extensions
{
    public static class TaskExtension
    {
    }
}
