/*
 * Parameterless GET whose reply decodes as RankedCollectionListEntity; Authorized stays false, so
 * no bearer token is sent.
 */
using TelsaFen.MeldaVel.Protocol.Meta;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
    [Path("/v1/meta/collection/ranks")]
    [Emits(typeof(RankedCollectionListEntity))]
    public class GetCollectionRanksRequest : GetHttpRequest, IEmits<RankedCollectionListEntity>
    {
    }
}
