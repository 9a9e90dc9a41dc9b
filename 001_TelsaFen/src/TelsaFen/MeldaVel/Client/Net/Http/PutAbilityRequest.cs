/*
 * Authorized PUT with no body on the upgrade path of one ability; id 12 gives
 * "/v1/ability/12/upgrade", and the reply decodes as AbilitiesListEntity.
 */
using System.Collections.Generic;
using TelsaFen.MeldaVel.Protocol.Abilities;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
    [Path("/v1/ability/{id}/upgrade")]
    [Emits(typeof(AbilitiesListEntity))]
    public class PutAbilityRequest : PayloadHttpRequest, IEmits<AbilitiesListEntity>
    {
        private readonly long id;

        /// <summary>
        /// No payload, so the id in the path is the only input besides the bearer token.
        /// </summary>
        public PutAbilityRequest(long id) : base(null)
        {
            this.id = id;
        }

        public override bool Authorized
        {
            get { return true; }
        }

        protected override string Method
        {
            get { return Methods.Put; }
        }

        protected override Dictionary<string, string> PathVariables
        {
            get
            {
                return new Dictionary<string, string>()
                {
                    {"id",id.ToString()}
                };
            }
        }
    }
}
