/// <summary>
/// A enumeration containing statuses OnlineMapsQueryControl to download data.
/// </summary>
public enum OnlineMapsQueryStatus
{
    /// <summary>
    /// Values are explicit, so reordering members keeps their numbers.
    /// </summary>
    downloading = 0,
    success = 1,
    error = 2,
    disposed = 3
}
