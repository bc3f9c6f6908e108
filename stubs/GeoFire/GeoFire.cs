// Stand-in for the GeoFire port for Unity (com.draconianmarshmallows.geofire.GeoFire): keeps
// geo-tagged entries under one database reference, each stored at reference/key as
// { "g": geohash, "l": [lat, lon], "content": {...} }.
using System;
using System.Collections.Generic;
using System.Globalization;
using com.draconianmarshmallows.geofire.core;
using Firebase.Database;

namespace com.draconianmarshmallows.geofire
{
    public class GeoFire
    {
        private readonly DatabaseReference reference;
        internal readonly ILocationParser parser;

        public GeoFire(DatabaseReference reference, ILocationParser parser)
        {
            this.reference = reference;
            this.parser = parser;
        }

        public DatabaseReference getDatabaseReference()
        {
            return reference;
        }

        public void setLocation(string key, GeoLocation location, BaseLocationContent content)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            var entry = new Dictionary<string, object>();
            entry["g"] = new GeoHash(location).getGeoHashString();
            entry["l"] = new List<object> { location.latitude, location.longitude };
            if (content != null)
            {
                entry["content"] = content.toMap();
            }
            reference.Child(key).SetValueAsync(entry);
        }

        /// <summary>
        /// A query for the keys within radius kilometres of center.
        /// </summary>
        public GeoQuery queryAtLocation(GeoLocation center, double radius)
        {
            return new GeoQuery(this, center, radius);
        }

        /// <summary>
        /// The entry's location as read by the parser, or null when the snapshot has no valid
        /// "l": [lat, lon].
        /// </summary>
        public static GeoLocation getLocationValue(DataSnapshot snapshot, ILocationParser parser)
        {
            var l = snapshot.Child("l").Value as IList<object>;
            if (l == null || l.Count != 2 || !IsNumber(l[0]) || !IsNumber(l[1]))
            {
                return null;
            }
            double latitude = Convert.ToDouble(l[0], CultureInfo.InvariantCulture);
            double longitude = Convert.ToDouble(l[1], CultureInfo.InvariantCulture);
            if (!GeoLocation.coordinatesValid(latitude, longitude))
            {
                return null;
            }
            return parser.parse(snapshot);
        }

        private static bool IsNumber(object value)
        {
            return value is long || value is int || value is double || value is float;
        }
    }
}
