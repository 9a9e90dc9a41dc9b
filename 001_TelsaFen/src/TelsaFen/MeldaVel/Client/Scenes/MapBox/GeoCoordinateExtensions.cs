/*
 * Thin extension wrappers over Mapbox Conversions. They convert a GeoCoordinate to Web Mercator
 * meters and meters back, so either can be called on its own value.
 */
using Mapbox;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.MapBox
{
    /// <summary>
    /// Web Mercator helpers for the map's coordinates.
    /// </summary>
    public static class GeoCoordinateExtensions
    {
        public static Vector2 LatLonToMeters(this GeoCoordinate coordinate)
        {
            return Conversions.LatLonToMeters(coordinate);
        }

        public static GeoCoordinate MetersToLatLon(this Vector2 meters)
        {
            return Conversions.MetersToLatLon(meters);
        }

    }
}
