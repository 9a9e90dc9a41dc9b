/*
 * An authorized PUT request that buys resource1 by amount; the amount fills the path, no body is
 * sent, and IntEntity is the declared response type.
 */
using System.Collections.Generic;
using TelsaFen.MeldaVel.Protocol;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
	[Path("/v1/purchase/resource1/amount/{amount}")]
	[Emits(typeof(IntEntity))]
	public class PutPurchaseResource1AmountRequest : PayloadHttpRequest, IEmits<IntEntity>
	{
		private readonly int amount;

		public PutPurchaseResource1AmountRequest(int amount) : base(null)
		{
			this.amount = amount;
		}

		public override bool Authorized { get { return true; } }

		protected override string Method { get { return "PUT"; } }

		protected override Dictionary<string, string> PathVariables
		{
			// For example, amount 100 gives /v1/purchase/resource1/amount/100.
			get { return new Dictionary<string, string> { { "amount", amount.ToString() } }; }
		}
	}
}
