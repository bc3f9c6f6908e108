/*
 * Loads and instantiates the camera-and-map prefab from Resources when constructed. It keeps the
 * camera, map, optimizer and ChatCamera components from it, and toggles 3D graphics together with
 * camera movement.
 */
using UnityEngine;
using Mapbox.Unity.Map;
using chat.controller;

namespace chat.manager
{
    public class CameraAndMapManager
    {   
        public Camera mainCamera { get; private set; }
        public CameraOptimizerController cameraOptimizerController { get; private set; }
        public ChatCamera chatCamera { get; private set; }
        public AbstractMap map { get; private set; }
        private const string mapboxResourcePath = "MapAndCameraController";

        public CameraAndMapManager()
        {
            // The prefab must exist under Resources at this path, or the next lines fail.
            GameObject prefab = Resources.Load<GameObject>(mapboxResourcePath);
            GameObject instantiatedPrefab = Object.Instantiate(prefab);
            // All four components come from the one MapAndCameraController on the instantiated
            // prefab.
            var mapboxAndCameraController = instantiatedPrefab.GetComponent<MapAndCameraController>();

            mainCamera = mapboxAndCameraController.GetCamera();
            map = mapboxAndCameraController.GetMap();
            cameraOptimizerController = mapboxAndCameraController.GetCameraOptimizerController();
            chatCamera = mapboxAndCameraController.GetQuadTreeCameraMovement();

        }

        public void Enable3DGraphics()
        {
            // Enabling 3D graphics also makes the camera movable, and disabling reverses both.
            cameraOptimizerController.Enable3DGraphics();
            chatCamera.isCameraMovable = true;
        }

        public void Disable3DGraphics()
        {
            cameraOptimizerController.Disable3DGraphics();
            chatCamera.isCameraMovable = false;
        }
    }
}
