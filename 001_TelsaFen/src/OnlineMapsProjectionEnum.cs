/// <summary>
/// A enumeration containing types of projections.
/// </summary>
public enum OnlineMapsProjectionEnum
{
    /// <summary>
    /// Spherical Mercator projection.
    /// </summary>
    sphericalMercator,

    /// <summary>
    /// WGS84Mercator projection.
    /// </summary>
    wgs84Mercator
}
