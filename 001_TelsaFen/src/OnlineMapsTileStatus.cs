/// <summary>
/// A enumeration containing statuses OnlineMapsTile.
/// </summary>
public enum OnlineMapsTileStatus
{
    none, 
    loading, 
    loaded, 
    /// <summary>
    /// A separate value from loaded, so checking only for loaded misses tiles in this state.
    /// </summary>
    loadedFromCache, 
    error, 
    disposed
}
