/*
 * Authorized PUT with no body on the instant-claim path of one marker; the reply decodes as
 * MarkersEntity, not as a purchase entity.
 */
using System.Collections.Generic;
using TelsaFen.MeldaVel.Protocol.Markers;
using TelsaFen.MeldaVel.Protocol.Purchases;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
    [Path("/v1/marker/{uuid}/claim/instant")]
    [Emits(typeof(MarkersEntity))]
    public class PutClaimInstantRequest : PayloadHttpRequest, IEmits<MarkersEntity>
    {
        private readonly string uuid;

        public PutClaimInstantRequest(string uuid) : base(null)
        {
            this.uuid = uuid;
        }

        public override bool Authorized { get { return true; } }

        protected override string Method
        {
            get { return Methods.Put; }
        }

        /// <summary>
        /// The uuid is inserted as given, so "abc" yields "/v1/marker/abc/claim/instant"; no body
        /// or query accompanies it.
        /// </summary>
        protected override Dictionary<string, string> PathVariables
        {
            get
            {
                return new Dictionary<string, string>()
                {
                    {"uuid",uuid}
                };
            }
        }
    }
}
