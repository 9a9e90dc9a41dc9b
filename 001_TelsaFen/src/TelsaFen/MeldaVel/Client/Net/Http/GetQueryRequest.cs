/*
 * An authorized GET request for the queue query path whose declared response type is PassEntity.
 */
using TelsaFen.MeldaVel.Protocol.Queue;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
	[Path("/v1/battle/queue/query")]
	[Emits(typeof(PassEntity))]
	public class GetQueryRequest : GetHttpRequest, IEmits<PassEntity>
	{
		public override bool Authorized { get { return true; } }
	}
}
