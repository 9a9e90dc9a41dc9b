/*
 * Derives the scale between map tiles and world units from an origin location and zoom, and
 * exposes the most recently built config statically.
 */
namespace TelsaFen.MeldaVel.Client.Scenes.MapBox
{
    using JetBrains.Annotations;
    using Mapbox;
    using UnityEngine;

    internal class MapConfig
    {
        [UsedImplicitly]
        public static MapConfig Instance { get; private set; }

        public MapConfig(GeoCoordinate latlng, int zoom, float tileSize)
        {
            // Each construction replaces Instance.
            Instance = this;

            var centerMercator = Conversions.LatLonToMeters(latlng);
            Vector2 centerTile = Conversions.MetersToTile(centerMercator, zoom);
            ReferenceTileRect = Conversions.TileBounds(centerTile, zoom);
            // Tile size over tile width; e.g. tileSize 100 over a tile rect 50 wide gives 2.
            WorldScaleFactor = tileSize / ReferenceTileRect.width;
        }

        public float WorldScaleFactor { get; private set; }

        public Rect ReferenceTileRect { get; private set; }
    }
}
