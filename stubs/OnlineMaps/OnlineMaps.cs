// Stand-in for the Online Maps asset (OnlineMaps, OnlineMapsTileSetControl, markers, OnlineMapsUtils): real Web Mercator arithmetic on a 1024x1024-pixel view; tiles and markers are not drawn.
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using UnityEngine;

/// <summary>
/// Keeps a map's centre, zoom and marker list, and works out the view's corners, marker visibility
/// and world positions with pixel arithmetic at 256 pixels per tile. Setting the position stores
/// the centre as (longitude, latitude) and calls OnChangePosition only when the centre changes.
/// Markers are only listed, and RemoveMarker ignores its dispose flag. The map and control
/// singletons are set in Awake or, failing that, found by a lookup in the scene or on the newest
/// scene's first root; asking for the control adds the component if it is missing. Tap plays a
/// touch in order: press, the marker's click, then release.
/// </summary>
public enum OnlineMapsAlign
{
    Center
}

public class OnlineMaps : MonoBehaviour
{
    private static OnlineMaps current;
    private Vector2 center;

    public int zoom = 17;
    public int width = 1024;
    public int height = 1024;
    public string customProviderURL;
    public Action OnChangePosition;
    public readonly List<OnlineMapsMarker> markers = new List<OnlineMapsMarker>();

    public static OnlineMaps instance
    {
        get
        {
            if (current == null)
            {
                current = FindObjectOfType<OnlineMaps>();
            }

            // Asked before its scene's behaviours looked it up: the scene file holds it on the newest scene's root.
            if (current == null && Engine.scenes.Count > 0 && Engine.scenes[^1].roots.Count > 0)
            {
                current = Engine.scenes[^1].roots[0].GetComponent<OnlineMaps>();
            }

            return current;
        }
    }

    public OnlineMapsTileSetControl control
    {
        get
        {
            var c = GetComponent<OnlineMapsTileSetControl>();
            return c != null ? c : gameObject.AddComponent<OnlineMapsTileSetControl>();
        }
    }

    /// <summary>
    /// The centre of the view: x is the longitude, y the latitude.
    /// </summary>
    public Vector2 position
    {
        get { return center; }
        set { SetPosition(value.x, value.y); }
    }

    public Vector2 topLeftPosition
    {
        get { return Corner(-1); }
    }

    public Vector2 bottomRightPosition
    {
        get { return Corner(1); }
    }

    private void Awake()
    {
        current = this;
    }

    public void SetPosition(double lng, double lat)
    {
        var next = new Vector2((float) lng, (float) lat);
        if (next == center)
        {
            return;
        }

        center = next;
        OnChangePosition?.Invoke();
    }

    public OnlineMapsMarker AddMarker(Vector2 markerPosition, int layer, Texture2D markerTexture, string label)
    {
        var marker = new OnlineMapsMarker { map = this, position = markerPosition, layer = layer, texture = markerTexture, label = label };
        markers.Add(marker);
        return marker;
    }

    public void RemoveMarker(OnlineMapsMarker marker, bool disposeMarker)
    {
        markers.Remove(marker);
    }

    /// <summary>
    /// Nothing is drawn.
    /// </summary>
    public void Redraw()
    {
    }

    private Vector2 Corner(int sign)
    {
        double x, y;
        OnlineMapsUtils.ToPixels(center, zoom, out x, out y);
        return OnlineMapsUtils.FromPixels(x + sign * width / 2.0, y + sign * height / 2.0, zoom);
    }
}

/// <summary>
/// The map lies in the XZ plane of its object, one unit per pixel, north along +Z.
/// </summary>
public class OnlineMapsTileSetControl : MonoBehaviour
{
    private static OnlineMapsTileSetControl current;

    public Action OnMapPress;
    public Action OnMapDrag;
    public Action OnMapRelease;
    public IComparer<OnlineMapsMarker> markerComparer;
    public Vector2 cameraRotation;
    public Renderer markersRenderer;

    /// <summary>
    /// Never fires: no marker mesh is built.
    /// </summary>
    public readonly IObservable<Unit> OnMArkersUpdatedReciever = Observable.Never<Unit>();

    public static OnlineMapsTileSetControl instance
    {
        get
        {
            if (current == null && OnlineMaps.instance != null)
            {
                current = OnlineMaps.instance.control;
            }

            return current;
        }
    }

    private void Awake()
    {
        current = this;
    }

    /// <summary>
    /// A tap on the map over a marker: the press, the marker's click, the release.
    /// </summary>
    public void Tap(OnlineMapsMarkerBase marker)
    {
        OnMapPress?.Invoke();
        marker.OnClick?.Invoke(marker);
        OnMapRelease?.Invoke();
    }

    public Vector3 GetWorldPosition(Vector2 coords)
    {
        var map = GetComponent<OnlineMaps>();
        double cx, cy, x, y;
        OnlineMapsUtils.ToPixels(map.position, map.zoom, out cx, out cy);
        OnlineMapsUtils.ToPixels(coords, map.zoom, out x, out y);
        return transform.position + new Vector3((float) (x - cx), 0, (float) (cy - y));
    }
}

public class OnlineMapsMarkerBase
{
    public Vector2 position;
    public float scale = 1;
    public OnlineMapsAlign align;
    public object customData;
    public Action<OnlineMapsMarkerBase> OnClick;
    internal OnlineMaps map;

    public bool inMapView
    {
        get
        {
            var topLeft = map.topLeftPosition;
            var bottomRight = map.bottomRightPosition;
            return position.x >= topLeft.x && position.x <= bottomRight.x &&
                   position.y <= topLeft.y && position.y >= bottomRight.y;
        }
    }
}

public class OnlineMapsMarker : OnlineMapsMarkerBase
{
    public Texture2D texture;
    public float rotation;
    public int layer;
    public string label;
}

public static class OnlineMapsUtils
{
    private const double EarthRadiusKm = 6371;

    /// <summary>
    /// Great-circle distance in kilometres between two (longitude, latitude) points.
    /// </summary>
    public static double DistanceBetweenPointsD(Vector2 point1, Vector2 point2)
    {
        const double rad = Math.PI / 180;
        var dLat = (point2.y - point1.y) * rad;
        var dLng = (point2.x - point1.x) * rad;
        var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                Math.Cos(point1.y * rad) * Math.Cos(point2.y * rad) * Math.Sin(dLng / 2) * Math.Sin(dLng / 2);
        return 2 * EarthRadiusKm * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
    }

    internal static void ToPixels(Vector2 lngLat, int zoom, out double x, out double y)
    {
        var size = 256 * Math.Pow(2, zoom);
        var sin = Math.Sin(lngLat.y * Math.PI / 180);
        x = (lngLat.x + 180) / 360 * size;
        y = (0.5 - Math.Log((1 + sin) / (1 - sin)) / (4 * Math.PI)) * size;
    }

    internal static Vector2 FromPixels(double x, double y, int zoom)
    {
        var size = 256 * Math.Pow(2, zoom);
        var lat = Math.Atan(Math.Sinh(Math.PI - 2 * Math.PI * y / size)) * 180 / Math.PI;
        return new Vector2((float) (x / size * 360 - 180), (float) lat);
    }
}
