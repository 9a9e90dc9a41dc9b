/// <summary>
/// An enumeration containing tile map providers
/// </summary>
public enum OnlineMapsProviderEnum
{
    /// <summary>
    /// http://www.arcgis.com/
    /// </summary>
    arcGis,

    /// <summary>
    /// https://www.google.com/maps
    /// </summary>
    google,

    /// <summary>
    /// http://maps.nokia.com/
    /// </summary>
    nokia,

    /// <summary>
    /// http://www.mapquest.com/
    /// </summary>
    mapQuest,

    /// <summary>
    /// https://www.microsoft.com/maps/
    /// </summary>
    virtualEarth,

    /// <summary>
    /// http://openstreetmap.org
    /// </summary>
    openStreetMap,

    /// <summary>
    /// sputnik is 6 and aMap 7 by position. custom stays 999 whatever is added before it.
    /// </summary>
    sputnik,

    aMap,

    /// <summary>
    /// Custom map provider.
    /// </summary>
    custom = 999
}
