/*
 * Authorized GET with no parameters; only the bearer token varies per call, and the reply decodes
 * as PlayerInboxEntity.
 */
using TelsaFen.MeldaVel.Protocol.Players;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
    [Path("/v1/player/inbox/self")]
    [Emits(typeof(PlayerInboxEntity))]
    public class GetSelfInboxRequest : GetHttpRequest, IEmits<PlayerInboxEntity>
    {
        public override bool Authorized { get { return true; } }
    }
}
