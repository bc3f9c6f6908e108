/*
 * Holds one latitude/longitude pair in double precision that outside code can read but not change.
 * It is serialized with Newtonsoft.Json, and it offers value equality, a copy constructor and
 * helpers for logging and printing.
 */
using UnityEngine;

namespace chat.entity
{
    public class GPSPoint
    {

        [Newtonsoft.Json.JsonProperty]
        public double latitude { get; private set; }

        [Newtonsoft.Json.JsonProperty]
        public double longitude { get; private set; }

        /// <summary>
        /// Newtonsoft.Json calls this parameterless constructor and then fills the private setters,
        /// because the properties are marked with JsonProperty.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        private GPSPoint()
        {
        }

        public GPSPoint(double latitude, double longitude)
        {
            this.latitude = latitude;
            this.longitude = longitude;
        }

        public GPSPoint(GPSPoint gpsPoint)
        {
            this.latitude = gpsPoint.latitude;
            this.longitude = gpsPoint.longitude;
        }


        /// <summary>
        /// Two points are equal only if both have the same run-time type and exactly the same
        /// coordinates.
        /// </summary>
        public override bool Equals(object obj)
        {
            //Check for null and compare run-time types.
            if ((obj == null) || !this.GetType().Equals(obj.GetType()))
            {
                return false;
            }
            
            var gpsPoint = (GPSPoint)obj;
            // This is an exact double comparison, so points that differ only by a rounding step
            // are unequal.
            return latitude == gpsPoint.latitude && longitude == gpsPoint.longitude;
        }

        public static void LogNotEqualError(GPSPoint a, GPSPoint b)
        {
            Debug.LogError("Game is not virtual and " + a.latitude + " != " + b.latitude + " && " + a.longitude + " != " + b.longitude);
        }

        public override string ToString()
        {
            return "latitude = " + latitude + ", longitude = " + longitude;
        }
    }
}
