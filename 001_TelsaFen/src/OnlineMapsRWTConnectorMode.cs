/// <summary>
/// A enumeration containing the extension modes of the connector OnlineMapsRWTConnector.
/// </summary>
public enum OnlineMapsRWTConnectorMode
{
    /// <summary>
    /// Markers position coincides with the position of the other marker. 
    /// </summary>
    markerOnPosition,

    /// <summary>
    /// The text of the marker is the center of the other marker.
    /// </summary>
    centerOnPosition
}
