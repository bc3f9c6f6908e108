/*
 * Each frame while shown, draws a line from the device's current GPS position to a stored target
 * point, with both converted to world space by ChatManagers; the object starts hidden.
 */
using chat.entity;
using chat.manager;
using UnityEngine;

namespace chat.controller
{
    public class LineController : MonoBehaviour
    {
        [SerializeField] private LineRenderer line;

        private GPSPoint target;
        private void Awake()
        {
            // Deactivating here stops Update from running until TurnOn is called.
            TurnOff();
        }

        public void TurnOn()
        {
            this.gameObject.SetActive(true);
        }

        public void TurnOff()
        {
            this.gameObject.SetActive(false);
        }

        public void SetPosition(GPSPoint target)
        {
            this.target = target;
        }

        public void Update()
        {
            line.SetPosition(0, Singleton<ChatManagers>.Instance.GetWorldPositionV3(Singleton<ChatManagers>.Instance.gpsManager.GetGPS()));

            // The far end follows whatever point was last passed to SetPosition.
            line.SetPosition(1, Singleton<ChatManagers>.Instance.GetWorldPositionV3(target));
        }
    }
}
