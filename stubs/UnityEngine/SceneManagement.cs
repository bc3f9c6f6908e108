// Stand-in for the Unity engine (UnityEngine.SceneManagement and UnityEngine.Networking): the app
// runs in one scene, which SceneManager.GetActiveScene names; the Networking namespace only has
// to exist for the app's using directives.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name)
        {
            this.name = name;
        }

        public string name { get; private set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene("Main");
        }
    }
}

namespace UnityEngine.Networking
{
    // The app imports this namespace but calls nothing in it.
    internal static class NetworkingNamespace
    {
    }
}
