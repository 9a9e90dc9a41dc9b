/*
 * Sends an authorized PUT whose body is a serialized PlayerMessageEntity and whose receiver id
 * fills the path; PlayerMessageEntity is the declared response type.
 */
using System.Collections.Generic;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Players;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
	[Path("/v1/player/inbox/{receiverId}/private")]
	[Emits(typeof(PlayerMessageEntity))]
	public class PutInboxPrivateRequest : PayloadHttpRequest, IEmits<PlayerMessageEntity>
	{
		private readonly string receiverId;

		public PutInboxPrivateRequest(string receiverId, PlayerMessageEntity entity) : base(RichThrift.asBytes(entity))
		{
			this.receiverId = receiverId;
		}

		public override bool Authorized { get { return true; } }

		protected override string Method { get { return "PUT"; } }

		/// <summary>
		/// The receiverId string is placed under the key that matches the {receiverId} placeholder,
		/// unchanged.
		/// </summary>
		protected override Dictionary<string, string> PathVariables
		{
			get { return new Dictionary<string, string> { { "receiverId", receiverId } }; }
		}
	}
}
