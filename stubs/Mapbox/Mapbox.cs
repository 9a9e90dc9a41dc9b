// Stand-in for the Mapbox Unity SDK beta (GeoCoordinate, Conversions, MapVisualization, UnityTile, MapboxConvenience): real Web Mercator arithmetic; tiles are not fetched or drawn.
// Built into the client project: it complements the first commit's src/Mapbox files (IFileSource, TilePropertyState).
using System;
using Mapbox.MeshGeneration.Data;
using Mapbox.MeshGeneration.Enums;
using Mapbox.Scripts.Utilities;
using UnityEngine;

namespace Mapbox
{
    public struct GeoCoordinate
    {
        public double Latitude;
        public double Longitude;

        public GeoCoordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public static GeoCoordinate operator +(GeoCoordinate a, GeoCoordinate b)
        {
            return new GeoCoordinate(a.Latitude + b.Latitude, a.Longitude + b.Longitude);
        }

        /// <summary>
        /// Web Mercator metres: x east, z north.
        /// </summary>
        public Vector3 AsUnityPosition()
        {
            var meters = Conversions.LatLonToMeters(this);
            return new Vector3(meters.x, 0, meters.y);
        }
    }

    /// <summary>
    /// Web Mercator (EPSG:3857) metres and XYZ tiles, y counted from the north edge.
    /// </summary>
    public static class Conversions
    {
        private const double EarthRadius = 6378137;
        private const double OriginShift = Math.PI * EarthRadius;

        public static Vector2 LatLonToMeters(this GeoCoordinate coordinate)
        {
            return LatLonToMeters(coordinate.Latitude, coordinate.Longitude);
        }

        public static Vector2 LatLonToMeters(double lat, double lon)
        {
            var x = lon * OriginShift / 180;
            var y = Math.Log(Math.Tan((90 + lat) * Math.PI / 360)) * EarthRadius;
            return new Vector2((float) x, (float) y);
        }

        public static GeoCoordinate MetersToLatLon(this Vector2 meters)
        {
            var lon = meters.x / OriginShift * 180;
            var lat = (2 * Math.Atan(Math.Exp(meters.y / EarthRadius)) - Math.PI / 2) * 180 / Math.PI;
            return new GeoCoordinate(lat, lon);
        }

        public static Vector2 MetersToTile(Vector2 meters, int zoom)
        {
            var size = TileSize(zoom);
            return new Vector2((float) Math.Floor((meters.x + OriginShift) / size), (float) Math.Floor((OriginShift - meters.y) / size));
        }

        /// <summary>
        /// The tile's extent in metres.
        /// </summary>
        public static Rect TileBounds(Vector2 tile, int zoom)
        {
            var size = TileSize(zoom);
            return new Rect((float) (tile.x * size - OriginShift), (float) (OriginShift - (tile.y + 1) * size), (float) size, (float) size);
        }

        /// <summary>
        /// Ground width of a tile, in metres, at the given latitude.
        /// </summary>
        public static float GetTileScaleInMeters(float latitude, int zoom)
        {
            return (float) (TileSize(zoom) * Math.Cos(latitude * Math.PI / 180));
        }

        private static double TileSize(int zoom)
        {
            return 2 * OriginShift / Math.Pow(2, zoom);
        }
    }

    public class MapboxConvenience : SingletonBehaviour<MapboxConvenience>
    {
        public IFileSource FileSource { get; } = new LocalFileSource();
    }

    /// <summary>
    /// Answers every request at once with empty data: no tile reaches this machine.
    /// </summary>
    internal class LocalFileSource : IFileSource, IAsyncRequest
    {
        public IAsyncRequest Request(string uri, Action<Response> callback)
        {
            callback(new Response { Data = new byte[0] });
            return this;
        }

        public void Cancel()
        {
        }
    }
}

namespace Mapbox.Scripts.Utilities
{
    public class SingletonBehaviour<T> : MonoBehaviour where T : SingletonBehaviour<T>
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                }

                if (instance == null)
                {
                    instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }

                return instance;
            }
        }
    }
}

namespace Mapbox.MeshGeneration
{
    public class MapVisualization : UnityEngine.Object
    {
        private IFileSource fileSource;

        public void Initialize(MonoBehaviour host, IFileSource fileSource)
        {
            this.fileSource = fileSource;
        }

        /// <summary>
        /// Fetches the tile's image through the file source; the tile is not drawn.
        /// </summary>
        public void ShowTile(UnityTile tile)
        {
            tile.ImageDataState = TilePropertyState.Loading;
            var c = tile.TileCoordinate;
            fileSource.Request(Constants.BaseAPI + "v4/mapbox.satellite/" + tile.Zoom + "/" + c.x + "/" + c.y + ".png", r =>
            {
                tile.ImageDataState = string.IsNullOrEmpty(r.Error) ? TilePropertyState.Loaded : TilePropertyState.Error;
                tile.RaiseImageDataLoaded();
            });
        }
    }
}

namespace Mapbox.MeshGeneration.Data
{
    public class UnityTile : MonoBehaviour
    {
        public TilePropertyState ImageDataState;
        public int Zoom;
        public Vector3 TileCoordinate;
        public Rect Rect;
        public float RelativeScale;

        public event Action<UnityTile> ImageDataLoaded;

        internal void RaiseImageDataLoaded()
        {
            ImageDataLoaded?.Invoke(this);
        }
    }
}
