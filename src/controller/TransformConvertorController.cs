using chat.entity;
using chat.manager;
using Mapbox.Utils;
using UnityEngine;

namespace chat.controller
{
    /// <summary>
    /// Places its GameObject on the map at a GPS point. Through TransformManager, objects take
    /// cells of a grid by rank, so the point drawn (the offset) may be a nearby cell's centre.
    /// </summary>
    public class TransformConvertorController : MonoBehaviour
    {
        private string id;
        private int rank;
        private GPSPoint location;
        private Vector2d offset;
        private bool ignoreTransformManager;

        public static TransformConvertorController AddComponent(GameObject gameObject, GPSPoint location, string id, int rank)
        {
            TransformConvertorController controller = Create(gameObject, id, rank);
            controller.SetLocation(location);
            return controller;
        }

        public static TransformConvertorController AddComponentButIgnoreTransformManager(GameObject gameObject, GPSPoint location, string id, int rank)
        {
            TransformConvertorController controller = Create(gameObject, id, rank);
            controller.ignoreTransformManager = true;
            controller.SetLocationButIgnoreManager(location);
            return controller;
        }

        public static TransformConvertorController Create(GameObject gameObject, string id, int rank)
        {
            TransformConvertorController controller = gameObject.AddComponent<TransformConvertorController>();
            controller.id = id;
            controller.rank = rank;
            return controller;
        }

        public string GetID()
        {
            return id;
        }

        public int GetRank()
        {
            return rank;
        }

        public GPSPoint GetLocation()
        {
            return location;
        }

        public void SetOffset(Vector2d drawnLatLon)
        {
            offset = drawnLatLon;
        }

        public void SetLocation(GPSPoint location)
        {
            this.location = location;
            ChatManagers.Instance.transformManager.UpdateActorPosition(this, location);
        }

        public void SetLocationButIgnoreManager(GPSPoint location)
        {
            this.location = location;
            offset = new Vector2d(location.latitude, location.longitude);
        }

        private void Update()
        {
            transform.position = ChatManagers.Instance.GetWorldPositionV3(offset);
        }

        /// <summary>
        /// Gives up the grid cell while the object is hidden or gone; SetLocation takes one again.
        /// </summary>
        public void ReleaseCell()
        {
            if (!ignoreTransformManager)
            {
                ChatManagers.Instance.transformManager.Remove(this);
            }
        }
    }
}
