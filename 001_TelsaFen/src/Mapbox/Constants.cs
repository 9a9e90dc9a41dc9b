/*
 * Holds the shared API base address and the maximum latitude and longitude values.
 */
namespace Mapbox
{
    public static class Constants
    {
        public const string BaseAPI = "https://api.mapbox.com/";
        public const double LatitudeMax = 85.0511;
        public const double LongitudeMax = 180;
    }
}
