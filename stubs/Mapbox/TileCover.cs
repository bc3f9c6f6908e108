// Stand-in for Mapbox's slippy-map tile ids (Mapbox.Map.UnwrappedTileId, TileCover), part of the
// map renderer: plain stand-in. Tiles follow the usual Web Mercator XYZ scheme: X grows east,
// Y grows south, 2^Z tiles a side.
using System;
using Mapbox.Unity.Utilities;
using Mapbox.Utils;

namespace Mapbox.Map
{
    public struct UnwrappedTileId
    {
        public readonly int Z;
        public readonly int X;
        public readonly int Y;

        public UnwrappedTileId(int z, int x, int y)
        {
            Z = z;
            X = x;
            Y = y;
        }

        public override string ToString()
        {
            return Z + "/" + X + "/" + Y;
        }
    }

    public static class TileCover
    {
        /// <summary>
        /// The tile holding latLon (x latitude, y longitude) at the given zoom.
        /// </summary>
        public static UnwrappedTileId CoordinateToTileId(Vector2d latLon, int zoom)
        {
            double n = Math.Pow(2, zoom);
            double lat = Math.Max(-Conversions.LatitudeMax, Math.Min(Conversions.LatitudeMax, latLon.x));
            double latRad = lat * Math.PI / 180;
            double x = Math.Floor((latLon.y + 180) / 360 * n);
            double y = Math.Floor((1 - Math.Log(Math.Tan(latRad) + 1 / Math.Cos(latRad)) / Math.PI) / 2 * n);
            // The top and bottom edges land on row n; they belong to the last row.
            y = Math.Max(0, Math.Min(n - 1, y));
            return new UnwrappedTileId(zoom, (int)x, (int)y);
        }
    }
}
