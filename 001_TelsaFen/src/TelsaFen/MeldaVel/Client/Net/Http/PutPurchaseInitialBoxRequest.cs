/*
 * An authorized PUT request for the initial box; it sends a device id as a query value with no
 * body and declares InitialBoxEntity as its response type.
 */
using System.Collections.Generic;
using TelsaFen.MeldaVel.Protocol.Purchases;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
	[Path("/v1/purchase/box/initial")]
	[Emits(typeof(InitialBoxEntity))]
	public class PutPurchaseInitialBoxRequest : PayloadHttpRequest, IEmits<InitialBoxEntity>
	{
		private readonly string deviceId;

		public PutPurchaseInitialBoxRequest(string deviceId) : base(null)
		{
			this.deviceId = deviceId;
		}

		public override bool Authorized { get { return true; } }

		protected override string Method { get { return "PUT"; } }

		protected override Dictionary<string, string> QueryVariables
		{
			// The query key is "device_identifier", not the field name, and the string is passed
			// through unchanged.
			get { return new Dictionary<string, string> { { "device_identifier", deviceId } }; }
		}
	}
}
