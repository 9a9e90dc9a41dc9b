/*
 * Authorized GET with no parameters; only the bearer token varies, and the reply decodes as
 * CreaturesTypesListEntity.
 */
using TelsaFen.MeldaVel.Protocol.Meta;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
    [Path("/v1/meta/creatures/types")]
    [Emits(typeof(CreaturesTypesListEntity))]
    public class GetCreaturesTypesRequest : GetHttpRequest, IEmits<CreaturesTypesListEntity>
    {
        public override bool Authorized { get { return true; } }
    }
}
