/*
 * Builds the default location Settings from two intervals, 1500 and a faster 1000, plus a third
 * argument of 100.
 */
using TelsaFen.Discovery;

public static class LocationSettings
{
    private const int LocationUpdateInterval = 1500;
    private const int FastLocationUpdateInterval = 1000;

    public static Settings Default()
    {
        return new Settings(LocationUpdateInterval, FastLocationUpdateInterval, 100);
    }
}
