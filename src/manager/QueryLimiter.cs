using chat.entity;
using chat.utils;
using com.draconianmarshmallows.geofire;
using UnityEngine;

namespace chat.manager
{
    /// <summary>
    /// Moves a geo query's centre only when the new centre is at least threshold metres from the
    /// current one, and at most count times.
    /// </summary>
    public class QueryLimiter
    {
        private GeoQuery query;
        private int count;
        private double threshold;
        private GPSPoint center;

        public QueryLimiter(GeoQuery query, int count, double threshold)
        {
            this.query = query;
            this.count = count;
            this.threshold = threshold;
            GeoLocation queryCenter = query.getCenter();
            center = new GPSPoint(queryCenter.latitude, queryCenter.longitude);
        }

        public void ChangeQueryLocation(GeoLocation location)
        {
            GPSPoint newCenter = new GPSPoint(location.latitude, location.longitude);
            if (count > 0 && GPSHelpers.FastDistance(center, newCenter) >= threshold)
            {
                Debug.LogFormat("QueryLimiter: moving query to {0}", newCenter);
                count--;
                center = newCenter;
                query.setCenter(new GeoLocation(location.latitude, location.longitude));
            }
        }
    }
}
