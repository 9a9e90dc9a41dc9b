using System.Text;
using TelsaFen.MeldaVel.Protocol;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
	/// <summary>
	/// Sends the store receipt as the UTF-8 body; a positive Id in the reply means the server
	/// accepted it.
	/// </summary>
	[Path("/v1/purchase/resource2/apple")]
	[Emits(typeof(IntEntity))]
	public class PutPurchaseAppleResource2Request : PayloadHttpRequest, IEmits<IntEntity>
	{
		public PutPurchaseAppleResource2Request(string receipt) : base(Encoding.UTF8.GetBytes(receipt))
		{
		}

		public override bool Authorized { get { return true; } }

		protected override string Method { get { return Methods.Put; } }

		public override string MimeType { get { return MimeTypes.Json; } }
	}
}
