/*
 * Authorized PUT with no body that names both a marker and a creature in the path, decoding the
 * reply as MarkersEntity.
 */
using System.Collections.Generic;
using TelsaFen.MeldaVel.Protocol.Markers;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
    [Path("/v1/marker/{uuid}/claim/creature/{creatureId}")]
    [Emits(typeof(MarkersEntity))]
    public class PutClaimMarkerRequest : PayloadHttpRequest, IEmits<MarkersEntity>
    {
        private readonly string uuid;
        private readonly long creatureId;

        public PutClaimMarkerRequest(string uuid, long creatureId) : base(null)
        {
            this.uuid = uuid;
            this.creatureId = creatureId;
        }

        public override bool Authorized { get { return true; } }

        protected override string Method
        {
            get { return Methods.Put; }
        }

        /// <summary>
        /// Both placeholders are filled here; uuid "abc" and creatureId 7 give
        /// "/v1/marker/abc/claim/creature/7", with the uuid left unescaped.
        /// </summary>
        protected override Dictionary<string, string> PathVariables
        {
            get
            {
                return new Dictionary<string, string>()
                {
                    {"uuid",uuid},
                    {"creatureId", creatureId.ToString()},
                };
            }
        }
    }
}
