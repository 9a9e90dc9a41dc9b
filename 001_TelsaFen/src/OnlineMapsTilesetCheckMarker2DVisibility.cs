/// <summary>
/// A enumeration describes how to hide markers OnlineMapsMarker and OnlineMapsMarker3D.
/// </summary>
/// <see cref="OnlineMapsTileSetControl.checkMarker2DVisibility"/>
public enum OnlineMapsTilesetCheckMarker2DVisibility 
{
    /// <summary>
    /// Marker is hidden when the center is outside of the tile.
    /// </summary>
    pivot,

    /// <summary>
    /// Marker is hidden when it is completely outside the tile.
    /// </summary>
    bounds
}
