using System.Collections;

namespace chat.manager
{
    /// <summary>
    /// Runs coroutines for classes that are not MonoBehaviours.
    /// </summary>
    public class RunnableManager : Singleton<RunnableManager>
    {
        public void Run(IEnumerator routine)
        {
            StartCoroutine(routine);
        }
    }
}
