/// <summary>
/// An enumeration displays the behavior Marker2D.
/// </summary>
public enum OnlineMapsMarker2DMode
{
    /// <summary>
    /// In flat mode Marker2D arranged in the plane of the map.
    /// </summary>
    flat,

    /// <summary>
    /// In billboard mode Marker2D always look camera.
    /// </summary>
    billboard
}
