/// <summary>
/// Map tile sources: online, local resources, or both combined.
/// </summary>
public enum OnlineMapsSource
{
    Online,
    Resources,
    ResourcesAndOnline
}
