/// <summary>
/// An enumeration describes the current type the marker.
/// </summary>
public enum OnlineMapsLocationServiceMarkerType
{
    /// <summary>
    /// A two-dimensional marker (indication on the map is not working).
    /// </summary>
    twoD,

    /// <summary>
    /// A Three-dimensional marker (indication on the map is working).
    /// </summary>
    threeD
}
