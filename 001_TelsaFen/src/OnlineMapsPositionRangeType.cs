/// <summary>
/// An enumeration describes how to interpret the coordinates of the map.
/// </summary>
public enum OnlineMapsPositionRangeType
{
    /// <summary>
    /// Coordinates shows center of the map.
    /// </summary>
    center,

    /// <summary>
    /// Coordinates shows corner of the map.
    /// </summary>
    border
}
