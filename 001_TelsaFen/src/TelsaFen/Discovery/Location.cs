namespace TelsaFen.Discovery
{
    /// <summary>
    /// One location fix in degrees.
    /// </summary>
    public class Location
    {
        public Location(double lat, double lng, double altitude, double bearing, double accuracy)
        {
            Lat = lat;
            Lng = lng;
        }

        public double Lat { get; private set; }
        public double Lng { get; private set; }

        /// <summary>
        /// The fix reported when location may not be used.
        /// </summary>
        public static Location Default()
        {
            return new Location(0, 0, 0, 0, 0);
        }
    }
}
