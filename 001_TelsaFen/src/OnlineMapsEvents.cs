/// <summary>
/// A enumeration containing event names OnlineMaps.
/// </summary>
public enum OnlineMapsEvents
{
    /// <summary>
    /// Event is called when map will be changed position.
    /// </summary>
    changedPosition,

    /// <summary>
    /// Event is called when will be changed the zoom level.
    /// </summary>
    changedZoom
}
