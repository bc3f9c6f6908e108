using chat.manager;
using UnityEngine;

namespace chat.controller
{
    /// <summary>
    /// The map's zoom: each change shows the pin layer and the avatars that fit it.
    /// </summary>
    public class ChatCamera : MonoBehaviour
    {
        public bool isCameraMovable;

        /// <summary>
        /// A pinch on the map; ignored while a panel covers the map.
        /// </summary>
        public void Zoom(float zoom)
        {
            if (isCameraMovable)
            {
                SetZoom(zoom);
            }
        }

        public void SetZoom(float zoom)
        {
            ChatManagers chatManagers = ChatManagers.Instance;
            chatManagers.cameraAndMapManager.map.SetZoom(zoom);
            chatManagers.pinAndPhotoManager.geohashTree.UpdatePrecisionLayerVisibility(zoom);
            chatManagers.avatarManager.UpdateAvatarVisibility(zoom);
        }
    }
}
