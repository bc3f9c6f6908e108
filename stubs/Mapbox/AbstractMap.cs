// Stand-in for the Mapbox map component (Mapbox.Unity.Map.AbstractMap and its tile provider /
// visualizer, Mapbox.Platform.IFileSource): map renderer: plain stand-in. No tiles are fetched or
// drawn; it keeps the map's centre and scale and does the real Web Mercator maths that places
// geo positions in the world (x east, z north, y up).
using System;
using Mapbox.Platform;
using Mapbox.Unity.Utilities;
using Mapbox.Utils;
using UnityEngine;

namespace Mapbox.Platform
{
    /// <summary>
    /// Where tile data would come from. The stand-in has no tile source, so the map's field stays
    /// null.
    /// </summary>
    public interface IFileSource
    {
    }
}

namespace Mapbox.Unity.Map
{
    public class AbstractMap : MonoBehaviour
    {
        protected bool _worldHeightFixed;
        protected Vector2d _centerLatitudeLongitude;
        protected float _unityTileSize = 100f;
        protected Vector2d _centerMercator;
        protected float _worldRelativeScale = 1f;
        protected AbstractMapVisualizer _mapVisualizer = new AbstractMapVisualizer();
        protected IFileSource _fileSource;
        protected AbstractTileProvider _tileProvider = new AbstractTileProvider();

        public virtual void Initialize(Vector2d latLon, int zoom)
        {
            _centerLatitudeLongitude = latLon;
            _centerMercator = Conversions.LatLonToMeters(latLon);
            SetZoom(zoom);
            _mapVisualizer.Initialize(this, _fileSource);
            _tileProvider.Initialize(this);
            SendInitialized();
        }

        /// <summary>
        /// Changes the zoom around the same centre: one tile at this zoom spans _unityTileSize
        /// world units.
        /// </summary>
        public virtual void SetZoom(float zoom)
        {
            double tileMeters = 2 * Conversions.OriginShift / Math.Pow(2, zoom);
            _worldRelativeScale = (float)(_unityTileSize / tileMeters);
        }

        /// <summary>
        /// Records the centre. As with Mapbox, the world origin (_centerMercator) stays where it is.
        /// </summary>
        public virtual void SetCenterLatitudeLongitude(Vector2d centerLatitudeLongitude)
        {
            _centerLatitudeLongitude = centerLatitudeLongitude;
        }

        // Nobody listens for the map being ready.
        protected void SendInitialized()
        {
        }

        /// <summary>
        /// World position of latLon: Mercator metres from _centerMercator times _worldRelativeScale.
        /// There is no terrain, so the height is always 0.
        /// </summary>
        public Vector3 GeoToWorldPosition(Vector2d latLon, bool queryHeight = true)
        {
            Vector2d p = Conversions.GeoToWorldPosition(latLon, _centerMercator, _worldRelativeScale);
            return new Vector3((float)p.x, 0, (float)p.y);
        }

        public Vector2d WorldToGeoPosition(Vector3 position)
        {
            var meters = new Vector2d(position.x / (double)_worldRelativeScale, position.z / (double)_worldRelativeScale);
            return Conversions.MetersToLatLon(meters + _centerMercator);
        }

        /// <summary>
        /// Ignores the map's scale and centre: 1 world unit is 1 Mercator metre from refCenterLatLon.
        /// </summary>
        public Vector3 GeoToWorldPositionXZ(Vector2d latLon, Vector2d refCenterLatLon)
        {
            Vector2d p = Conversions.GeoToWorldPosition(latLon, Conversions.LatLonToMeters(refCenterLatLon));
            return new Vector3((float)p.x, 0, (float)p.y);
        }

        public Vector2d WorldToGeoPosition(Vector3 position, Vector2d refCenterLatLon)
        {
            var meters = new Vector2d(position.x, position.z);
            return Conversions.MetersToLatLon(meters + Conversions.LatLonToMeters(refCenterLatLon));
        }
    }

    /// <summary>
    /// Would draw the tiles; the stand-in draws nothing.
    /// </summary>
    public class AbstractMapVisualizer
    {
        public void Initialize(AbstractMap map, IFileSource fileSource)
        {
        }
    }

    /// <summary>
    /// Would fetch the tiles around the map's centre; the stand-in fetches nothing.
    /// </summary>
    public class AbstractTileProvider
    {
        public void Initialize(AbstractMap map)
        {
        }
    }
}
