using chat.manager;
using UnityEngine;

namespace chat.controller
{
    /// <summary>
    /// Switches the map camera's rendering on and off (UIManager.OptimizeCameras).
    /// </summary>
    public class CameraOptimizerController : MonoBehaviour
    {
        public void Enable3DGraphics()
        {
            ChatManagers.Instance.cameraAndMapManager.mainCamera.enabled = true;
        }

        public void Disable3DGraphics()
        {
            ChatManagers.Instance.cameraAndMapManager.mainCamera.enabled = false;
        }
    }
}
