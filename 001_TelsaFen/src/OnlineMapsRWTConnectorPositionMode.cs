/// <summary>
/// A enumeration describing how to adapt the positioning of the connector OnlineMapsRWTConnector.
/// </summary>
public enum OnlineMapsRWTConnectorPositionMode
{
    /// <summary>
    /// A connector is defined through transform.position.
    /// </summary>
    transform,

    /// <summary>
    /// A connector is defined through markerX and markerY.
    /// </summary>
    coordinates,

    /// <summary>
    /// A connector is defined through scenePositionX and scenePositionY.
    /// </summary>
    scenePosition
}
