/*
 * Authorized GET that puts playerId into the path and decodes the reply as StrEntity; for example,
 * playerId "42" gives "/v1/player/42/image", inserted unescaped.
 */
using System.Collections.Generic;
using TelsaFen.MeldaVel.Protocol;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
    [Path("/v1/player/{playerId}/image")]
    [Emits(typeof(StrEntity))]
    public class GetImageUrlRequest : GetHttpRequest, IEmits<StrEntity>
    {
        private readonly string playerId;

        public GetImageUrlRequest(string playerId)
        {
            this.playerId = playerId;
        }

        public override bool Authorized { get { return true; } }

        protected override Dictionary<string, string> PathVariables
        {
            get
            {
                return new Dictionary<string, string>()
                {
                    {"playerId", playerId}
                };
            }
        }
    }
}
