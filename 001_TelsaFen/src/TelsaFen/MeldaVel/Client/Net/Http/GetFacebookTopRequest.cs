/*
 * Authorized GET with no parameters on its top-players path; the reply decodes as
 * PlayersListEntity.
 */
using TelsaFen.MeldaVel.Protocol.Players;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
    [Path("/v1/players/top/facebook")]
    [Emits(typeof(PlayersListEntity))]
    public class GetFacebookTopRequest : GetHttpRequest, IEmits<PlayersListEntity>
    {
        public override bool Authorized { get { return true; } }
    }
}
