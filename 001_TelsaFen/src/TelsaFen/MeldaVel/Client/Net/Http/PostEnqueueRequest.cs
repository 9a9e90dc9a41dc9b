/*
 * An authorized POST request that enqueues for battle and declares PassEntity as its response
 * type.
 */
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Queue;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
	[Path("/v1/battle/enqueue")]
	[Emits(typeof(PassEntity))]
	public class PostEnqueueRequest : PayloadHttpRequest, IEmits<PassEntity>
	{
		/// <summary>
		/// The EnqueueEntity is turned into bytes with RichThrift.asBytes before the base
		/// constructor receives it.
		/// </summary>
		public PostEnqueueRequest(EnqueueEntity entity) : base(RichThrift.asBytes(entity))
		{
		}

		public override bool Authorized { get { return true; } }

		protected override string Method { get { return "POST"; } }
	}
}
