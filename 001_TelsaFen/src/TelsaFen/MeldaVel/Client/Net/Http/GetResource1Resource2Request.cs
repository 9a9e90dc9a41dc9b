/*
 * An authorized GET request whose amount goes into the path and whose declared response type is
 * IntEntity.
 */
using System.Collections.Generic;
using TelsaFen.MeldaVel.Protocol;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
	[Path("/v1/purchase/resource1/amount/{amount}/resource2")]
	[Emits(typeof(IntEntity))]
	public class GetResource1Resource2Request : GetHttpRequest, IEmits<IntEntity>
	{
		private readonly int amount;

		public GetResource1Resource2Request(int amount)
		{
			this.amount = amount;
		}

		public override bool Authorized { get { return true; } }

		/// <summary>
		/// The "amount" key matches the {amount} placeholder; for example, 50 gives
		/// /v1/purchase/resource1/amount/50/resource2.
		/// </summary>
		protected override Dictionary<string, string> PathVariables
		{
			get { return new Dictionary<string, string> { { "amount", amount.ToString() } }; }
		}
	}
}
