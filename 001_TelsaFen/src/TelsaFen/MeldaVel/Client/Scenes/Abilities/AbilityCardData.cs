/*
 * Plain data record pairing an ability with its deck-membership, non-existence and invalidity
 * flags.
 */
using TelsaFen.MeldaVel.Protocol.Abilities;

namespace TelsaFen.MeldaVel.Client.Scenes.Abilities
{
    public class AbilityCardData
    {
        public AbilityEntity ability;
        public bool          isInCurrentDeck;
        public bool          notExistent;
        public bool          isInvalid;
    }
}
