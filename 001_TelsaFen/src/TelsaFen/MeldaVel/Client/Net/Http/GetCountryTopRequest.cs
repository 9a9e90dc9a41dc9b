/*
 * Authorized GET for the players list of one country; the country string replaces {country} in the
 * path unescaped, so "FR" gives "/v1/players/top/country/FR", and the reply decodes as
 * PlayersListEntity.
 */
using System.Collections.Generic;
using TelsaFen.MeldaVel.Protocol.Players;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
    [Path("/v1/players/top/country/{country}")]
    [Emits(typeof(PlayersListEntity))]
    public class GetCountryTopRequest : GetHttpRequest, IEmits<PlayersListEntity>
    {
        private readonly string country;

        public GetCountryTopRequest(string country)
        {
            this.country = country;
        }

        public override bool Authorized { get { return true; } }

        protected override Dictionary<string, string> PathVariables
        {
            get
            {
                return new Dictionary<string, string>()
                {
                    {"country",country}
                };
            }
        }
    }
}
