using TelsaFen.MeldaVel.Protocol.Markers;
using TelsaFen.MeldaVel.Protocol.Players;

namespace TelsaFen.MeldaVel.Client.ChestInteraction
{
    /// <summary>
    /// The chest, the player and the energy and gem prices of one interaction.
    /// </summary>
    public class ChestInteractionContext
    {
        private readonly int energyCost;
        private int gemsPrice;

        public ChestInteractionContext(PlayerEntity player, MarkerEntity model, int energyCost, int gemsPrice)
        {
            Player = player;
            Model = model;
            this.energyCost = energyCost;
            this.gemsPrice = gemsPrice;
        }

        public PlayerEntity Player { get; private set; }

        public MarkerEntity Model { get; private set; }

        /// <summary>
        /// Energy still needed; zero or less when the player has enough.
        /// </summary>
        public int EnergyMissing
        {
            get { return energyCost - Player.Energy.CurrentEnergy; }
        }

        public bool HasEnoughEnergy
        {
            get { return EnergyMissing <= 0; }
        }

        public bool HasEnoughGems
        {
            get { return Player.Resource2 >= gemsPrice; }
        }

        public void UpdatePlayer(PlayerEntity player)
        {
            Player = player;
        }

        public void UpdateModel(MarkerEntity model)
        {
            Model = model;
        }

        public void ReduceGemsPrice(int gems)
        {
            gemsPrice -= gems;
        }
    }
}
