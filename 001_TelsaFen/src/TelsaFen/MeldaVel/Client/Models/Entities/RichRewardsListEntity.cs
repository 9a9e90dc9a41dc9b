using System.Linq;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Rewards;

namespace TelsaFen.MeldaVel.Client.Models.Entities
{
    public static class RichRewardsListEntity
    {
        /// <summary>
        /// A null list or an empty Current returns 0 before any reward is looked at.
        /// </summary>
        public static int CountCollectable(this RewardsListEntity rewards)
        {
            if (null == rewards || 0 == rewards.Current.CountSafe())
                return 0;

            return rewards.Current.Where(reward =>
            {
                RewardSpecEntity spec = reward.Spec;
                // With one rank or fewer, a reward counts only while nothing has been received.
                if (spec.Ranks.CountSafe() <= 1)
                    return 0 == reward.ReceivedCurrent;

                int receivedRank = reward.ReceivedCurrent;
                if (receivedRank >= spec.Ranks.CountSafe())
                    return false;
                // Rewards are counted from the last claimed threshold, e.g. Ranks [10, 30],
                // ReceivedCurrent 1, Current 32 gives 22 against a gap of 20, so it counts. Once
                // ReceivedCurrent reaches the rank count, the reward is skipped.
                int receivedValue = receivedRank > 0 ? spec.Ranks[receivedRank - 1] : 0;
                int nextThreshold = spec.Ranks[receivedRank] - receivedValue;
                int currentValue = reward.Current - receivedValue;

                return currentValue >= nextThreshold;
            }).ToList().CountSafe();
        }
    }
}
