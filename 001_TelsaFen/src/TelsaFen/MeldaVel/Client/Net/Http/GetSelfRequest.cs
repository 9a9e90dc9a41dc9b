/*
 * Authorized GET with no parameters; only the bearer token varies, and the reply decodes as
 * PlayerEntity.
 */
using TelsaFen.MeldaVel.Protocol.Players;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
    [Path("/v1/player/self")]
    [Emits(typeof(PlayerEntity))]
    public class GetSelfRequest : GetHttpRequest, IEmits<PlayerEntity>
    {
        public override bool Authorized { get { return true; } }
    }
}
