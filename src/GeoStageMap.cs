using Mapbox.Utils;
using Mapbox.Map;
using Mapbox.Unity.Utilities;
using Mapbox.Unity.Map;

namespace chat
{
    /// <summary>
    /// Like AbstractMap, but it doesn't use a transform for position/scale,
    /// which has unity performance issues caused by physics position updates.
    /// </summary>
    public class GeoStageMap : AbstractMap
    {
        public override void Initialize(Vector2d latLon, int zoom)
        {
            _worldHeightFixed = false;
            _centerLatitudeLongitude = latLon;
            SetZoom(zoom);
            _unityTileSize = 305.75f;
            // The center Mercator point is the center of the tile holding the location, not the
            // location itself.
            var id = TileCover.CoordinateToTileId(_centerLatitudeLongitude, zoom);
            var rect = Conversions.TileBounds(id);
            _centerMercator = rect.Center;
            // The scale makes one tile at this zoom exactly 305.75 Unity units wide, whatever its
            // Mercator width; a tile 611.5 Mercator units across gives 0.5.
            _worldRelativeScale = (float)(_unityTileSize / rect.Size.x);
            _mapVisualizer.Initialize(this, _fileSource);
            _tileProvider.Initialize(this);

            SendInitialized();
            SetCenterLatitudeLongitude(latLon);
        }
    }
}
