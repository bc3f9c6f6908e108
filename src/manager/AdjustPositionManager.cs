/*
 * Records a user-chosen position adjustment and decides, by distance, whether an incoming location
 * should override it.
 */
using chat.entity;
using UnityEngine;
using chat.utils;

namespace chat.manager
{
    public class AdjustPositionManager
    {
        public bool isAdjusted;
        public GPSPoint adjustedLocation;
        public bool isUserDraggingAdjustment;
        public const int adjustmentRadiusMeters = 50;

        public AdjustPositionManager()
        {

        }
        
        public bool ShouldIgnoreAdjustment(GPSPoint location)
        {
            if (isAdjusted && adjustedLocation != null)
            {
                var distance = GPSHelpers.FastDistance(adjustedLocation, location);
                Debug.Log(distance);
                // The cutoff is adjustmentRadiusMeters + 5, which is 55. A reading 40 away returns
                // false, which keeps the adjustment. A reading 60 away, or any reading with no
                // adjustment set, returns true.
                if (distance < adjustmentRadiusMeters+5)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
