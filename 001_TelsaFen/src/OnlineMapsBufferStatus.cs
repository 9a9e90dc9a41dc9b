/// <summary>
/// A enumeration containing statuses OnlineMapsTileSetControl for buffering textures.
/// </summary>
public enum OnlineMapsBufferStatus
{
    /// <summary>
    /// Declaration order is not a sequence: start comes after complete.
    /// </summary>
    wait, 
    working, 
    complete, 
    start,
    disposed
}
