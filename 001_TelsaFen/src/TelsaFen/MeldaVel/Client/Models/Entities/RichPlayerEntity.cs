/*
 * Treats a player as a guest when the id has the ordinal prefix "g-" and no Facebook id is linked.
 */
using System;
using TelsaFen.MeldaVel.Protocol.Players;

namespace TelsaFen.MeldaVel.Client.Models.Entities
{
    public static class RichPlayerEntity
    {
        public static bool IsGuest(this PlayerEntity player)
        {
            return player.PlayerId.StartsWith("g-", StringComparison.Ordinal) && string.IsNullOrEmpty(player.PlayerFacebookId);
        }
    }
}
