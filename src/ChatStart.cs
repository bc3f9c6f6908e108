using chat.controller.uiPanels;
using chat.manager;
using UnityEngine;

namespace chat
{
    /// <summary>
    /// The main scene's start: the scene's light, then the app, or the no-connection panel while
    /// the device is offline.
    /// </summary>
    public class ChatStart : MonoBehaviour
    {
        private void Start()
        {
            Light light = new GameObject("Directional Light").AddComponent<Light>();
            light.type = LightType.Directional;
            light.transform.eulerAngles = new Vector3(50, -30, 0);
            StartApp();
        }

        /// <summary>
        /// Offline, the no-connection panel is shown on a canvas of its own; its retry button
        /// calls this again.
        /// </summary>
        public void StartApp()
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Debug.Log("ChatStart: no internet connection");
                Canvas canvas = UIBuilder.CreateUIElement<Canvas>();
                canvas.renderMode = RenderMode.ScreenSpaceOverlay;
                GameObject panel = Instantiate(Resources.Load<GameObject>("UI/InternetConnectivityController"));
                panel.transform.SetParent(canvas.transform, false);
                return;
            }
            ChatManagers.Instance.Init();
        }
    }
}
