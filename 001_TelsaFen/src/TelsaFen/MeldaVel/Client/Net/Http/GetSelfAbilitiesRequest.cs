/*
 * Authorized GET with no parameters; only the bearer token varies per call, and the reply decodes
 * as AbilitiesListEntity.
 */
using TelsaFen.MeldaVel.Protocol.Abilities;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
    [Path("/v1/abilities/self")]
    [Emits(typeof(AbilitiesListEntity))]
    public class GetSelfAbilitiesRequest : GetHttpRequest, IEmits<AbilitiesListEntity>
    {
        public override bool Authorized { get { return true; } }
    }
}
