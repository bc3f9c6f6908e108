// Stand-in for the Mapbox map component (Mapbox.Unity.Map.AbstractMap and its tile provider /
// visualizer, Mapbox.Platform.IFileSource): map renderer: plain stand-in. No tiles are fetched or
// drawn; it keeps the map's centre, zoom and scale and does the real Web Mercator maths that
// places geo positions in the world (x east, z north, y up).
using System;
using System.Collections.Generic;
using Mapbox.Map;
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
        protected float _zoom;
        protected AbstractMapVisualizer _mapVisualizer = new AbstractMapVisualizer();
        protected IFileSource _fileSource;
        protected AbstractTileProvider _tileProvider = new AbstractTileProvider();

        public event Action OnInitialized;
        public event Action OnUpdated;

        public bool IsInitialized { get; private set; }

        public float Zoom
        {
            get { return _zoom; }
        }

        public Vector2d CenterLatitudeLongitude
        {
            get { return _centerLatitudeLongitude; }
        }

        public Vector2d CenterMercator
        {
            get { return _centerMercator; }
        }

        public float WorldRelativeScale
        {
            get { return _worldRelativeScale; }
        }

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
            _zoom = zoom;
            double tileMeters = 2 * Conversions.OriginShift / Math.Pow(2, zoom);
            _worldRelativeScale = (float)(_unityTileSize / tileMeters);
        }

        /// <summary>
        /// Records the centre. As with Mapbox, the world origin (CenterMercator) only moves on
        /// UpdateMap.
        /// </summary>
        public virtual void SetCenterLatitudeLongitude(Vector2d centerLatitudeLongitude)
        {
            _centerLatitudeLongitude = centerLatitudeLongitude;
        }

        public virtual void UpdateMap(float zoom)
        {
            UpdateMap(_centerLatitudeLongitude, zoom);
        }

        /// <summary>
        /// Recentres the world on latLon at the given zoom.
        /// </summary>
        public virtual void UpdateMap(Vector2d latLon, float zoom)
        {
            SetZoom(zoom);
            SetCenterLatitudeLongitude(latLon);
            _centerMercator = Conversions.LatLonToMeters(latLon);
            if (OnUpdated != null)
            {
                OnUpdated();
            }
        }

        protected void SendInitialized()
        {
            IsInitialized = true;
            if (OnInitialized != null)
            {
                OnInitialized();
            }
        }

        /// <summary>
        /// World position of latLon: Mercator metres from CenterMercator times WorldRelativeScale.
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
    /// Would draw the tiles; the stand-in only keeps what it was initialised with.
    /// </summary>
    public class AbstractMapVisualizer
    {
        public AbstractMap Map { get; private set; }
        public IFileSource FileSource { get; private set; }

        public void Initialize(AbstractMap map, IFileSource fileSource)
        {
            Map = map;
            FileSource = fileSource;
        }
    }

    /// <summary>
    /// Works out which tiles the map needs: the centre tile and its neighbours at the map's
    /// whole zoom, kept up to date as the map is updated. X may run past the antimeridian (the
    /// ids are unwrapped).
    /// </summary>
    public class AbstractTileProvider
    {
        private AbstractMap map;

        public List<UnwrappedTileId> ActiveTiles { get; private set; } = new List<UnwrappedTileId>();

        public void Initialize(AbstractMap map)
        {
            if (this.map != null)
            {
                this.map.OnUpdated -= UpdateTiles;
            }
            this.map = map;
            map.OnUpdated += UpdateTiles;
            UpdateTiles();
        }

        private void UpdateTiles()
        {
            int zoom = (int)Math.Floor(map.Zoom);
            UnwrappedTileId center = TileCover.CoordinateToTileId(map.CenterLatitudeLongitude, zoom);
            var tiles = new List<UnwrappedTileId>();
            int rows = 1 << zoom;
            for (int dy = -1; dy <= 1; dy++)
            {
                if (center.Y + dy < 0 || center.Y + dy >= rows)
                {
                    continue;
                }
                for (int dx = -1; dx <= 1; dx++)
                {
                    tiles.Add(new UnwrappedTileId(zoom, center.X + dx, center.Y + dy));
                }
            }
            ActiveTiles = tiles;
        }
    }
}
