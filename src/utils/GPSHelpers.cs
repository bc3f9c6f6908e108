/*
 * Geographic helpers working in degrees of latitude and longitude and in metres. They approximate
 * the distance between two points, pick random points inside a circle, compute a destination from
 * a start point plus a distance and bearing, and pull a point back inside a circle. Every formula
 * shares the sphere radius R, and ClampGeoPointWithinCircle relies on FastDistance to decide
 * whether a point lies outside its circle.
 */
using Mapbox.Utils;
using System;
using chat.entity;
using UnityEngine;

namespace chat.utils
{
    public static class GPSHelpers
    {
        /// <summary>
        /// Sphere radius in metres. Distances passed to and returned by the methods below are in
        /// metres because they are divided or multiplied by it.
        /// </summary>
        private const double R = 6378137.0;

        private static readonly GPSPoint NewYork = new GPSPoint(40.781966, -73.97558);
        private static readonly GPSPoint RENRORENSeal = new GPSPoint(42.27383, -71.809798);
        private static readonly GPSPoint MicrosoftBurlington = new GPSPoint(42.484022, -71.190983);
        private static readonly GPSPoint KigaliRwanda = new GPSPoint(-1.955437, 30.061457);
        private static readonly GPSPoint WorcesterStateUniversity = new GPSPoint(42.268051, -71.843305);

        private static readonly GPSPoint RENRORENHighlandStreet = new GPSPoint(42.271162, -71.808646);
        private static readonly GPSPoint Good = new GPSPoint(42.2733688354492, -71.8077621459961);
        private static readonly GPSPoint BadHighlandSt = new GPSPoint(42.2711628354492, -71.8086461459961);
        private static readonly GPSPoint DennisonRidgeCT = new GPSPoint(41.759510, -72.477369);
        private static readonly GPSPoint WorcesterNorthMovieTheatre = new GPSPoint(42.316214, -71.803159);      

        private static readonly GPSPoint NormandyAveCambridge = new GPSPoint(42.394299, -71.157263);
        
        private static readonly GPSPoint NormandyAveCambridgeBadPoint = new GPSPoint(42.39429, -71.15723);

        private static readonly GPSPoint BostonFig = new GPSPoint(42.358978, -71.0953);
        private static readonly GPSPoint BostonCityHall = new GPSPoint(42.361015, -71.058888);
        private static readonly GPSPoint CIC = new GPSPoint(42.362697, -71.084016);

        /// <summary>
        /// Exposes one of the fixed points above publicly; the other fixed points are private.
        /// </summary>
        public readonly static GPSPoint offlineStartGPSPoint = RENRORENSeal;
               
        public static double FastDistance(Vector2d a, Vector2d b)
        {
            // Vector2d holds latitude in x and longitude in y. Deg2Rad is π/180. One degree
            // of latitude works out to 0.0174533 × 6378137 ≈ 111319 m.
            var lat1 = a.x * Mathf.Deg2Rad;
            var lat2 = b.x * Mathf.Deg2Rad;
            var lon1 = a.y * Mathf.Deg2Rad;
            var lon2 = b.y * Mathf.Deg2Rad;

            // Equirectangular approximation: the longitude difference is shrunk by the cosine of
            // the mean latitude. At 60° one degree of longitude therefore counts as half a degree
            // of latitude, about 55660 m. The area is treated as flat, so error grows with
            // distance.
            var x = (lon2 - lon1) * Math.Cos((lat1 + lat2) * 0.5);
            var dLat = lat2 - lat1;

            var distance = Math.Sqrt(x * x + dLat * dLat) * R;
            return distance;
        }       

        /// <summary>
        /// Same approximation as the Vector2d overload, reading latitude and longitude from the
        /// GPSPoint fields.
        /// </summary>
        public static double FastDistance(GPSPoint a, GPSPoint b)
        {
            var lat1 = a.latitude * Mathf.Deg2Rad;
            var lat2 = b.latitude * Mathf.Deg2Rad;
            var lon1 = a.longitude * Mathf.Deg2Rad;
            var lon2 = b.longitude * Mathf.Deg2Rad;

            var x = (lon2 - lon1) * Math.Cos((lat1 + lat2) * 0.5);
            var dLat = lat2 - lat1;

            var distance = Math.Sqrt(x * x + dLat * dLat) * R;
            return distance;
        }
      

        public static GPSPoint GenerateRandomGeoPoint(GPSPoint center, double radius)
        {
            // Converts the radius in metres to degrees at roughly 111320 m per degree, so 1113.2 m
            // becomes 0.01°.
            var radiusAsFloatInDegrees = (float)radius / 111320f;
            
            var u = UnityEngine.Random.value;
            var v = UnityEngine.Random.value;

            // Taking the square root of u spreads points evenly over the disc's area; using u
            // directly would crowd them toward the center.
            var w = radiusAsFloatInDegrees * Mathf.Sqrt(u);
            var t = 2f * Mathf.PI * v;
            var x = w * Mathf.Cos(t);
            var y = w * Mathf.Sin(t);

            // Dividing by the cosine of the center latitude widens the longitude offset so the
            // circle stays round on the ground. At 60°, an x of 0.01° becomes 0.02° of longitude.
            var new_x = x / Mathf.Cos(Mathf.Deg2Rad * (float)center.latitude);
            var foundLongitude = new_x + (float)center.longitude;
            var foundLatitude = y + (float)center.latitude;
            return new GPSPoint(foundLatitude, foundLongitude);
        }

        /// <summary>
        /// Distance in metres and bearing in radians, used as the input to CalculateDestination.
        /// </summary>
        public class DisplacementVector
        {
            public DisplacementVector(double distance, double angleRadians)
            {
                this.distance = distance;
                this.angleRadians = angleRadians;
            }

            public double distance { get; private set; }
            public double angleRadians { get; private set; }
        }

        public static GPSPoint CalculateDestination(GPSPoint start, DisplacementVector displacementVector)
        {
            var lat1 = Mathf.Deg2Rad * start.latitude;
            var lon1 = Mathf.Deg2Rad * start.longitude;
            var d = displacementVector.distance;
            var θ = displacementVector.angleRadians;

            // Angular distance in radians. The great-circle destination formula treats θ as a
            // bearing clockwise from north. θ = 0 with d = 0.01·R raises latitude by 0.01 rad
            // (about 0.573°) and leaves longitude unchanged, because the Atan2 numerator is zero.
            var ad = d / R;
            var lat2 = Math.Asin(Math.Sin(lat1) * Math.Cos(ad) + Math.Cos(lat1) * Math.Sin(ad) * Math.Cos(θ));
            var lon2 = lon1 + Math.Atan2(Math.Sin(θ) * Math.Sin(ad) * Math.Cos(lat1),
                       Math.Cos(ad) - Math.Sin(lat1) * Math.Sin(lat2));

            lat2 *= Mathf.Rad2Deg;
            lon2 *= Mathf.Rad2Deg;
            GPSPoint destination = new GPSPoint(lat2, lon2);
            return destination;
        }

        public static GPSPoint ClampGeoPointWithinCircle(GPSPoint original, GPSPoint center, double radius)
        {
            double d = FastDistance(
               new Vector2d(original.latitude, original.longitude),
               new Vector2d(center.latitude, center.longitude)
           );
            
            // Points exactly on the circle or inside it come back unchanged.
            if (d > radius)
            {
                // Interpolates in degrees from the center toward the original point by the ratio
                // radius/d. With d = 200 m and radius = 50 m, the result lies a quarter of the way
                // out from the center, near the circle's edge.
                var lengthOfMovementVector = radius / d;

                var newLat = lengthOfMovementVector * original.latitude + (1 - lengthOfMovementVector) * center.latitude;
                var newLon = lengthOfMovementVector * original.longitude + (1 - lengthOfMovementVector) * center.longitude;

                return new GPSPoint(newLat, newLon);                
            }
            else
            {
                return original;
            }            
        }

        

    }
}
