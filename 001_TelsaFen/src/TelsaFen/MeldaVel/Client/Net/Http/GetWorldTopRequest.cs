/*
 * Authorized GET with no parameters on the world top path; the reply decodes as PlayersListEntity.
 */
using TelsaFen.MeldaVel.Protocol.Players;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
    [Path("/v1/players/top/world")]
    [Emits(typeof(PlayersListEntity))]
    public class GetWorldTopRequest : GetHttpRequest, IEmits<PlayersListEntity>
    {
        public override bool Authorized { get { return true; } }
    }
}
