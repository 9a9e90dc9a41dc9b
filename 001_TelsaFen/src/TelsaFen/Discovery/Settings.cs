namespace TelsaFen.Discovery
{
    /// <summary>
    /// Location request settings: update interval and fastest interval in milliseconds, and the
    /// accuracy priority (100 is high accuracy).
    /// </summary>
    public class Settings
    {
        public Settings(int interval, int fastestInterval, int priority)
        {
            Interval = interval;
            FastestInterval = fastestInterval;
            Priority = priority;
        }

        public int Interval { get; private set; }
        public int FastestInterval { get; private set; }
        public int Priority { get; private set; }
    }
}
