/*
 * Authorized GET with no parameters; only the bearer token varies per call, and the reply decodes
 * as CreaturesListEntity.
 */
using TelsaFen.MeldaVel.Protocol.Creatures;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
    [Path("/v1/creatures/self")]
    [Emits(typeof(CreaturesListEntity))]
    public class GetSelfCreaturesRequest : GetHttpRequest, IEmits<CreaturesListEntity>
    {
        public override bool Authorized { get { return true; } }
    }
}
