using System.Collections;
using chat.controller.uiPanels;
using chat.entity;
using chat.utils;
using UnityEngine;

namespace chat.manager
{
    /// <summary>
    /// Reads the device's location service and smooths the fixes (median of the last few). Where
    /// location is switched off or fails before the first fix, the app runs at
    /// GPSHelpers.offlineStartGPSPoint; a failure after a fix keeps the last smoothed fix.
    /// </summary>
    public class GPSManager
    {
        private GPSSmoother gpsSmoother;
        private bool hasFix;
        private bool isOffline;
        private double lastTimestamp;

        public GPSManager()
        {
            gpsSmoother = new GPSSmoother();
            Singleton<RunnableManager>.Instance.Run(ReadLocationService());
        }

        /// <summary>
        /// Null until the first fix arrives.
        /// </summary>
        public GPSPoint GetGPS()
        {
            if (isOffline)
            {
                return GPSHelpers.offlineStartGPSPoint;
            }
            if (!hasFix)
            {
                return null;
            }
            return gpsSmoother.GetMedianGPS();
        }

        private IEnumerator ReadLocationService()
        {
            if (!Input.location.isEnabledByUser)
            {
                Debug.Log("GPSManager: location is off, using the offline start point");
                isOffline = true;
                yield break;
            }
            Input.location.Start();
            while (Input.location.status != LocationServiceStatus.Failed)
            {
                LocationInfo data = Input.location.lastData;
                if (Input.location.status == LocationServiceStatus.Running && data.timestamp != lastTimestamp)
                {
                    lastTimestamp = data.timestamp;
                    gpsSmoother.AddGPSPoint(new GPSPoint(data.latitude, data.longitude), (long)(data.timestamp * 1000));
                    hasFix = true;
                }
                yield return null;
            }
            Debug.LogError("GPSManager: the location service failed");
            isOffline = !hasFix;
            Singleton<ChatManagers>.Instance.uiManager.ShowPanel<GPSErrorController>();
        }
    }
}
