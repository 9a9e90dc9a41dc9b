/*
 * Parameterless GET, sent without a bearer token, whose reply decodes as RankedLeaguesListEntity.
 */
using TelsaFen.MeldaVel.Protocol.Meta;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
    [Path("/v1/meta/leagues/ranks")]
    [Emits(typeof(RankedLeaguesListEntity))]
    public class GetLeaguesRanksRequest : GetHttpRequest, IEmits<RankedLeaguesListEntity>
    {
    }
}
