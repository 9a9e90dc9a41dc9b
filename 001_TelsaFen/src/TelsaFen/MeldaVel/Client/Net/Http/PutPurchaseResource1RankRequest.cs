/*
 * An authorized PUT request that buys resource1 for a rank; rankId fills the path, no body is
 * sent, and IntEntity is the declared response type.
 */
using System.Collections.Generic;
using TelsaFen.MeldaVel.Protocol;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
	[Path("/v1/purchase/resource1/rank/{rankId}")]
	[Emits(typeof(IntEntity))]
	public class PutPurchaseResource1RankRequest : PayloadHttpRequest, IEmits<IntEntity>
	{
		private readonly int rankId;

		public PutPurchaseResource1RankRequest(int rankId) : base(null)
		{
			this.rankId = rankId;
		}

		public override bool Authorized { get { return true; } }

		protected override string Method { get { return "PUT"; } }

		protected override Dictionary<string, string> PathVariables
		{
			// For example, rankId 2 gives /v1/purchase/resource1/rank/2.
			get { return new Dictionary<string, string> { { "rankId", rankId.ToString() } }; }
		}
	}
}
