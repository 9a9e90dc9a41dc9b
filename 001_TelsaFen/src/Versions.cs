/// <summary>
/// The current version number as a compile-time constant.
/// </summary>
public static class Versions
{
    public const int Current = 19;
}
