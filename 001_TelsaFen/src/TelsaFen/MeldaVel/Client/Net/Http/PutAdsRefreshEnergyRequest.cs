/*
 * Authorized PUT with neither a body nor parameters on the ads energy refresh path; the reply
 * decodes as IntEntity.
 */
using TelsaFen.MeldaVel.Protocol;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
    [Path("/v1/player/energy/refresh/ads")]
    [Emits(typeof(IntEntity))]
    public class PutAdsRefreshEnergyRequest : PayloadHttpRequest, IEmits<IntEntity>
    {
        public PutAdsRefreshEnergyRequest() : base(null) {}

        public override bool Authorized { get { return true; } }

        protected override string Method
        {
            get { return Methods.Put; }
        }
    }
}
