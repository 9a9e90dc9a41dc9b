using System;
using TelsaFen.MeldaVel.Client.Util;

namespace TelsaFen.MeldaVel.Client.ChestInteraction
{
    /// <summary>
    /// Sends the player's last selected creature to a chest another player's mission holds; the
    /// gem price is the claimer's.
    /// </summary>
    class AssaultEnemyMissionStrategy : StartChestMissionStrategy
    {
        public AssaultEnemyMissionStrategy(PanelController panels, Func<IObservable<Protocol.Players.PlayerEntity>> refreshPlayer, Type currentSceneType)
            : base(panels, refreshPlayer, currentSceneType) { }
    }
}
