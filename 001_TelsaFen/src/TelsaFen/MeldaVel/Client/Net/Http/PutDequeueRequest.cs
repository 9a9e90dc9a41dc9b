/*
 * An authorized PUT request for the dequeue path that carries no entity and declares no response
 * type.
 */
namespace TelsaFen.MeldaVel.Client.Net.Http
{
	[Path("/v1/battle/dequeue")]
	public class PutDequeueRequest : PayloadHttpRequest
	{
		public PutDequeueRequest() : base(null)
		{
		}

		public override bool Authorized { get { return true; } }

		protected override string Method { get { return "PUT"; } }
	}
}
