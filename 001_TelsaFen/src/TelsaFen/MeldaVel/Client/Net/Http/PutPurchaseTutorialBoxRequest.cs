/*
 * An authorized PUT request for a tutorial box; the tutorial step id fills the path, no body is
 * sent, and PurchaseEntity is the declared response type.
 */
using System.Collections.Generic;
using TelsaFen.MeldaVel.Protocol.Purchases;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
	[Path("/v1/purchase/box/tutorial/step/{stepId}")]
	[Emits(typeof(PurchaseEntity))]
	public class PutPurchaseTutorialBoxRequest : PayloadHttpRequest, IEmits<PurchaseEntity>
	{
		private readonly int stepId;

		public PutPurchaseTutorialBoxRequest(int stepId) : base(null)
		{
			this.stepId = stepId;
		}

		public override bool Authorized { get { return true; } }

		protected override string Method
		{
			get { return "PUT"; }
		}

		protected override Dictionary<string, string> PathVariables
		{
			// For example, stepId 1 gives /v1/purchase/box/tutorial/step/1.
			get { return new Dictionary<string, string> { { "stepId", stepId.ToString() } }; }
		}
	}
}
