/// <summary>
/// An enumeration displays how to zoom with mouse wheel.
/// </summary>
public enum OnlineMapsZoomMode
{
    /// <summary>
    /// Keep the target point of the map.
    /// </summary>
    target,
    
    /// <summary>
    /// Save the cursor position.
    /// </summary>
    center
}
