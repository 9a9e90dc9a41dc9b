/*
 * Authorized GET for markers around a point, with the latitude, longitude and radius sent as query
 * values; the reply decodes as MarkersEntity.
 */
using System.Collections.Generic;
using System.Globalization;
using TelsaFen.MeldaVel.Protocol.Markers;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
    [Path("/v1/markers")]
    [Emits(typeof(MarkersEntity))]
    public class GetMarkersRequest : GetHttpRequest, IEmits<MarkersEntity>
    {
        private readonly double lat;
        private readonly double lng;
        private readonly int radius;

        public GetMarkersRequest(double lat, double lng, int radius)
        {
            this.lat = lat;
            this.lng = lng;
            this.radius = radius;
        }

        public override bool Authorized { get { return true; } }

        /// <summary>
        /// The invariant culture keeps "." as the decimal separator, so 52.5 is sent as "52.5" even
        /// where the current culture writes "52,5"; the values are not URL-encoded.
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
