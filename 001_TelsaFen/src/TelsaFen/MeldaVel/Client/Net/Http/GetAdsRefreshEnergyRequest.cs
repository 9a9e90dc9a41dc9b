/*
 * Authorized GET with no parameters on the energy refresh availability path; the reply decodes as
 * BoolEntity.
 */
using TelsaFen.MeldaVel.Protocol;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
    [Path("/v1/player/energy/refresh/ads/available")]
    [Emits(typeof(BoolEntity))]
    public class GetAdsRefreshEnergyRequest : GetHttpRequest, IEmits<BoolEntity>
    {
        public override bool Authorized { get { return true; } }
    }
}
