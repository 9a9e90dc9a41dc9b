/*
 * An authorized GET request for the player's own rewards, with RewardsListEntity as its declared
 * response type.
 */
using TelsaFen.MeldaVel.Protocol.Rewards;

namespace TelsaFen.MeldaVel.Client.Net.Http.Requests.Rewards
{
	[Path("/v1/rewards/self")]
	[Emits(typeof(RewardsListEntity))]
	public class GetSelfRewardsRequest : GetHttpRequest, IEmits<RewardsListEntity>
	{
		public override bool Authorized { get { return true; } }
	}
}
