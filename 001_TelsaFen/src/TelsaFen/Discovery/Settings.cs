namespace TelsaFen.Discovery
{
    /// <summary>
    /// Location request settings: the update interval and the fastest interval in milliseconds,
    /// and the accuracy priority (100 is high accuracy). Updates come at the update interval.
    /// </summary>
    public class Settings
    {
        public Settings(int interval, int fastestInterval, int priority)
        {
            Interval = interval;
        }

        public int Interval { get; private set; }
    }
}
