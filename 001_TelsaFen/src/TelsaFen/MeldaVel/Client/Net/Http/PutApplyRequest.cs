/*
 * Authorized PUT with no body on the apply path of one marker; the uuid is inserted unescaped, so
 * "abc" gives "/v1/marker/abc/apply", and the reply decodes as PurchaseEntity.
 */
using System.Collections.Generic;
using TelsaFen.MeldaVel.Protocol.Purchases;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
    [Path("/v1/marker/{uuid}/apply")]
    [Emits(typeof(PurchaseEntity))]
    public class PutApplyRequest : PayloadHttpRequest, IEmits<PurchaseEntity>
    {
        private readonly string uuid;

        /// <summary>
        /// A null payload means no upload handler, so only the URL and headers reach the server.
        /// </summary>
        public PutApplyRequest(string uuid) : base(null)
        {
            this.uuid = uuid;
        }

        public override bool Authorized { get { return true; } }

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
                    {"uuid",uuid}
                };
            }
        }
    }
}
