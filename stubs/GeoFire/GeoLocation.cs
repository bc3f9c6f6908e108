// Stand-in for the GeoFire port for Unity (com.draconianmarshmallows.geofire): a point with
// optional app content, and the interface the app implements to read one from the database.
using Firebase.Database;

namespace com.draconianmarshmallows.geofire
{
    public class GeoLocation
    {
        public double latitude;
        public double longitude;
        public BaseLocationContent content;

        public GeoLocation(double latitude, double longitude)
        {
            this.latitude = latitude;
            this.longitude = longitude;
        }

        public GeoLocation(double latitude, double longitude, BaseLocationContent content)
        {
            this.latitude = latitude;
            this.longitude = longitude;
            this.content = content;
        }

        internal static bool coordinatesValid(double latitude, double longitude)
        {
            return latitude >= -90 && latitude <= 90 && longitude >= -180 && longitude <= 180;
        }

        public override string ToString()
        {
            return "GeoLocation(" + latitude + ", " + longitude + ")";
        }
    }

    /// <summary>
    /// Turns a GeoFire entry ({ "g", "l": [lat, lon], "content" }) into a GeoLocation with the
    /// app's content.
    /// </summary>
    public interface ILocationParser
    {
        GeoLocation parse(DataSnapshot snapshot);
    }
}
