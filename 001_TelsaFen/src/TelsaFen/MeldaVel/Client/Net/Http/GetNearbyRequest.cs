/*
 * Sends a point and a radius as query values to the nearby-players path and decodes the reply as
 * MarkersEntity.
 */
using System.Collections.Generic;
using System.Globalization;
using TelsaFen.MeldaVel.Protocol.Markers;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
    /// <summary>
    /// Nearby players are returned as markers. Not Authorized, so no Bearer header is sent.
    /// Decimals use the invariant culture.
    /// </summary>
    [Path("/v1/players/nearby")]
    [Emits(typeof(MarkersEntity))]
    public class GetNearbyRequest : GetHttpRequest, IEmits<MarkersEntity>
    {
        /// <summary>
        /// Coordinates and radius are stored as given; none of them is range-checked.
        /// </summary>
        private readonly double lat;
        private readonly double lng;
        private readonly int radius;

        public GetNearbyRequest(double lat, double lng, int radius)
        {
            this.lat = lat;
            this.lng = lng;
            this.radius = radius;
        }

        /// <summary>
        /// ExtractQuery joins these as key=value pairs with "&amp;", so lat 48.85, lng 2.35 and
        /// radius 500 yield lat=48.85, lng=2.35 and radius=500 in the query.
        /// </summary>
        protected override Dictionary<string, string> QueryVariables
        {
            get
            {
                return new Dictionary<string, string>()
                {
                    { "lat", lat.ToString(CultureInfo.InvariantCulture) },
                    { "lng", lng.ToString(CultureInfo.InvariantCulture) },
                    { "radius", radius.ToString() },
                };
            }
        }
    }
}
