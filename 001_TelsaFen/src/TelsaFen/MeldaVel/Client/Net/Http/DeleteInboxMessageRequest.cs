/*
 * Sends an authorized DELETE with no body to the message path of one inbox entry; the reply is
 * decoded as PlayerInboxEntity.
 */
using System.Collections.Generic;
using TelsaFen.MeldaVel.Protocol.Players;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
    [Path("/v1/player/inbox/message/{uuid}")]
    [Emits(typeof(PlayerInboxEntity))]
    public class DeleteInboxMessageRequest : PayloadHttpRequest, IEmits<PlayerInboxEntity>
    {
        private readonly string uuid;

        /// <summary>
        /// A null payload means no upload handler, and the uuid replaces {uuid} in the path
        /// unescaped, so "abc" gives "/v1/player/inbox/message/abc".
        /// </summary>
        public DeleteInboxMessageRequest(string uuid) : base(null)
        {
            this.uuid = uuid;
        }

        public override bool Authorized { get { return true; } }

        protected override string Method
        {
            get { return Methods.Delete; }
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
