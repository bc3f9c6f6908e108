// Stand-in for the Unity engine (UnityEngine.SceneManagement and UnityEngine.Networking): the app
// only names these namespaces (using directives) and calls nothing in them.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
    }
}

namespace UnityEngine.Networking
{
    // The app imports this namespace but calls nothing in it.
    internal static class NetworkingNamespace
    {
    }
}
