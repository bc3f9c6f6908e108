// Stand-in for Mapbox's coordinate conversions (Mapbox.Unity.Utilities.Conversions), part of the
// map renderer: plain stand-in. Real spherical Web Mercator (EPSG:3857) maths on the WGS84
// equatorial radius.
using System;
using Mapbox.Map;
using Mapbox.Utils;

namespace Mapbox.Unity.Utilities
{
    public static class Conversions
    {
        public const double EarthRadius = 6378137;
        public const double OriginShift = Math.PI * EarthRadius;
        public const double LatitudeMax = 85.0511287798066;

        /// <summary>
        /// latLon (x latitude, y longitude) to Web Mercator metres (x easting, y northing).
        /// Latitudes beyond the Mercator limit are clamped to it.
        /// </summary>
        public static Vector2d LatLonToMeters(Vector2d latLon)
        {
            double lat = Math.Max(-LatitudeMax, Math.Min(LatitudeMax, latLon.x));
            double mx = latLon.y * OriginShift / 180;
            double my = Math.Log(Math.Tan((90 + lat) * Math.PI / 360)) * EarthRadius;
            return new Vector2d(mx, my);
        }

        /// <summary>
        /// Web Mercator metres (x easting, y northing) back to latLon (x latitude, y longitude).
        /// </summary>
        public static Vector2d MetersToLatLon(Vector2d meters)
        {
            double lon = meters.x / OriginShift * 180;
            double lat = (2 * Math.Atan(Math.Exp(meters.y / EarthRadius)) - Math.PI / 2) * 180 / Math.PI;
            return new Vector2d(lat, lon);
        }

        /// <summary>
        /// The tile's extent in Web Mercator metres.
        /// </summary>
        public static RectD TileBounds(UnwrappedTileId id)
        {
            double size = 2 * OriginShift / Math.Pow(2, id.Z);
            var min = new Vector2d(id.X * size - OriginShift, OriginShift - (id.Y + 1) * size);
            return new RectD(min, new Vector2d(size, size));
        }

        /// <summary>
        /// latLon relative to refPoint (Web Mercator metres, e.g. a map's CenterMercator), times
        /// scale.
        /// </summary>
        public static Vector2d GeoToWorldPosition(Vector2d latLon, Vector2d refPoint, float scale = 1)
        {
            return (LatLonToMeters(latLon) - refPoint) * scale;
        }
    }
}
