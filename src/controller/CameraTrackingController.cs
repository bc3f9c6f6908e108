/*
 * After LockToPlayer is called, each Update places the main camera 60 units above and 60 behind
 * the device avatar and points it at the avatar. Before the lock, or while the device user or
 * avatar is missing, the camera is left alone.
 */
using chat.manager;
using UnityEngine;

namespace chat.controller
{
    /// <summary>
    /// Keeps the map camera above the device avatar once locked to it.
    /// </summary>
    public class CameraTrackingController : MonoBehaviour
    {
        /// <summary>
        /// Equal up and back offsets give a 45-degree downward view: an avatar at (10,0,5) puts the
        /// camera at (10,60,-55).
        /// </summary>
        private static readonly Vector3 cameraOffset = new Vector3(0, 60, -60);

        private bool isLockedToPlayer;

        public void LockToPlayer()
        {
            // Nothing clears this flag, so the lock lasts for the component's lifetime.
            isLockedToPlayer = true;
        }

        private void Update()
        {
            DeviceUserManager deviceUserManager = ChatManagers.Instance.deviceUserManager;
            if (!isLockedToPlayer || deviceUserManager == null || deviceUserManager.deviceAvatarController == null)
            {
                return;
            }
            Transform cameraTransform = ChatManagers.Instance.cameraAndMapManager.mainCamera.transform;
            cameraTransform.position = deviceUserManager.deviceAvatarController.transform.position + cameraOffset;
            cameraTransform.LookAt(deviceUserManager.deviceAvatarController.transform.position);
        }
    }
}
