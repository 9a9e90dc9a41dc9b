/*
 * An authorized PUT request that sets the player's country; the country string fills the path as
 * is, and no body or response type is declared.
 */
using System.Collections.Generic;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
	[Path("/v1/player/country/{country}")]
	public class PutUpdateCountryRequest : PayloadHttpRequest
	{
		private readonly string country;

		public PutUpdateCountryRequest(string country) : base(null)
		{
			this.country = country;
		}

		protected override string Method { get { return "PUT"; } }

		public override bool Authorized { get { return true; } }

		protected override Dictionary<string, string> PathVariables
		{
			get { return new Dictionary<string, string> { { "country", country } }; }
		}
	}
}
