/*
 * An authorized PUT request that buys a box for a rank; rankId fills the path, no body is sent,
 * and PurchaseEntity is the declared response type.
 */
using System.Collections.Generic;
using TelsaFen.MeldaVel.Protocol.Purchases;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
	[Path("/v1/purchase/box/rank/{rankId}")]
	[Emits(typeof(PurchaseEntity))]
	public class PutPurchaseBoxRequest : PayloadHttpRequest, IEmits<PurchaseEntity>
	{
		private readonly int rankId;

		public PutPurchaseBoxRequest(int rankId) : base(null)
		{
			this.rankId = rankId;
		}

		public override bool Authorized { get { return true; } }

		protected override string Method
		{
			get { return "PUT"; }
		}

		protected override Dictionary<string, string> PathVariables
		{
			// For example, rankId 3 gives /v1/purchase/box/rank/3.
			get { return new Dictionary<string, string> { { "rankId", rankId.ToString() } }; }
		}
	}
}
