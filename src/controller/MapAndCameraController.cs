/*
 * Waits, one frame at a time, until the GPS manager exists and reports a fix, then centres the map
 * on that fix at the start zoom and gives the camera the same zoom. The getters hand the
 * serialized camera, map, optimizer and chat camera to other code.
 */
using System.Collections;
using chat.entity;
using chat.manager;
using Mapbox.Utils;
using UnityEngine;

namespace chat.controller
{
    /// <summary>
    /// The map and its camera (prefab "MapAndCameraController"). The map starts at the device's
    /// first fix.
    /// </summary>
    public class MapAndCameraController : MonoBehaviour
    {
        public const int startZoom = 17;

        [SerializeField] private Camera mainCamera;
        [SerializeField] private GeoStageMap map;
        [SerializeField] private CameraOptimizerController cameraOptimizerController;
        [SerializeField] private ChatCamera chatCamera;

        private IEnumerator Start()
        {
            // Start runs as a coroutine, so this loop holds initialization until a fix exists and
            // GetGPS below can't return null.
            while (ChatManagers.Instance.gpsManager == null || ChatManagers.Instance.gpsManager.GetGPS() == null)
            {
                yield return null;
            }
            GPSPoint gps = ChatManagers.Instance.gpsManager.GetGPS();
            map.Initialize(new Vector2d(gps.latitude, gps.longitude), startZoom);
            // The camera is set to the same zoom the map was built with, so the two start in step.
            chatCamera.SetZoom(startZoom);
        }

        public Camera GetCamera()
        {
            return mainCamera;
        }

        public GeoStageMap GetMap()
        {
            return map;
        }

        public CameraOptimizerController GetCameraOptimizerController()
        {
            return cameraOptimizerController;
        }

        /// <summary>
        /// Returns the serialized ChatCamera.
        /// </summary>
        public ChatCamera GetQuadTreeCameraMovement()
        {
            return chatCamera;
        }
    }
}
