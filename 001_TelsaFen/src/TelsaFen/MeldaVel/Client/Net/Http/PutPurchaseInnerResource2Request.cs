/*
 * An authorized PUT request for the inner resource2 purchase; the amount goes into the query, not
 * the path, no body is sent, and the response type is IntEntity.
 */
using System.Collections.Generic;
using TelsaFen.MeldaVel.Protocol;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
	[Path("/v1/purchase/resource2/inner")]
	[Emits(typeof(IntEntity))]
	public class PutPurchaseInnerResource2Request : PayloadHttpRequest, IEmits<IntEntity>
	{
		private readonly int amount;

		public PutPurchaseInnerResource2Request(int amount) : base(null)
		{
			this.amount = amount;
		}

		public override bool Authorized { get { return true; } }

		protected override string Method { get { return "PUT"; } }

		protected override Dictionary<string, string> QueryVariables
		{
			// For example, amount 5 gives the query pair amount=5.
			get { return new Dictionary<string, string> { { "amount", amount.ToString() } }; }
		}
	}
}
