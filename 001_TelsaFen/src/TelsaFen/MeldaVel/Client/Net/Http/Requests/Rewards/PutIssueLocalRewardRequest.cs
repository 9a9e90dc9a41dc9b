/*
 * An authorized PUT request that issues a reward of a given type; the type id fills the path, no
 * body is sent, and RewardsListEntity is the declared response type.
 */
using System.Collections.Generic;
using TelsaFen.MeldaVel.Protocol.Rewards;

namespace TelsaFen.MeldaVel.Client.Net.Http.Requests.Rewards
{
	[Path("/v1/reward/type/{typeId}")]
	[Emits(typeof(RewardsListEntity))]
	public class PutIssueLocalRewardRequest : PayloadHttpRequest, IEmits<RewardsListEntity>
	{
		/// <summary>
		/// These int constants are type ids a caller can pass, and they widen to the long
		/// parameter, for example /v1/reward/type/4.
		/// </summary>
		public const int ArPhotoRewardTypeId = 4;
		public const int RateClientRewardTypeId = 10;
		private readonly long typeId;
		public PutIssueLocalRewardRequest(long typeId) : base(null)
		{
			this.typeId = typeId;
		}

		public override bool Authorized { get { return true; } }

		protected override string Method { get { return "PUT"; } }

		protected override Dictionary<string, string> PathVariables
		{
			get { return new Dictionary<string, string> { { "typeId", typeId.ToString() } }; }
		}
	}
}
