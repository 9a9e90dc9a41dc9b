/// <summary>
/// A enumeration that describes how to adjust camera if usePlayerView enabled.
/// </summary>
public enum OnlineMapsCameraAdjust
{
    /// <summary>
    /// Maximum elevation in visile area.
    /// </summary>
    maxElevationInArea,

    /// <summary>
    /// Elevation of the center point.
    /// </summary>
    centerPointElevation
}
