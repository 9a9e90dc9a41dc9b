/*
 * An authorized PUT request for the selected creature path that passes a long id as a query value,
 * with no body, and declares LongEntity as its response type.
 */
using System.Collections.Generic;
using TelsaFen.MeldaVel.Protocol;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
	[Path("/v1/player/selected/creature/self")]
	[Emits(typeof(LongEntity))]
	public class PutLscRequest : PayloadHttpRequest, IEmits<LongEntity>
	{
		private readonly long id;

		public PutLscRequest(long id) : base(null)
		{
			this.id = id;
		}

		public override bool Authorized { get { return true; } }

		protected override string Method { get { return "PUT"; } }

		protected override Dictionary<string, string> QueryVariables
		{
			// For example, id 42 gives the query pair id=42.
			get { return new Dictionary<string, string> { { "id", id.ToString() } }; }
		}
	}
}
