/*
 * Identifies the current battle. ToString saves it as "arenaId;battleTag;createdAt", and Parse
 * reads that format back.
 */
using System;
using TelsaFen.MeldaVel.Client.Util;

namespace TelsaFen.MeldaVel.Client.Sources.Models
{
    public class CurrentBattleArgs
    {
        private const int ExpiresInMillis = 184000;

        public CurrentBattleArgs(string arenaId, string battleTag, long createdAt)
        {
            ArenaId = arenaId;
            BattleTag = battleTag;
            CreatedAt = createdAt;
        }

        /// <summary>
        /// Returns null when contents is null, has fewer than three fields or has a non-numeric
        /// third field. Fields after the third are ignored, and a ';' inside ArenaId or BattleTag
        /// would shift the fields.
        /// </summary>
        public static CurrentBattleArgs Parse(string contents)
        {
            try
            {
                var tokens = contents.Split(';');
                return new CurrentBattleArgs(tokens[0], tokens[1], long.Parse(tokens[2]));
            }
            catch (Exception)
            {
                return null;
            }
        }

        public string ArenaId { get; private set; }
        public string BattleTag { get; private set; }
        public long CreatedAt { get; private set; }

        /// <summary>
        /// Example: CreatedAt 1000 with UnixTime() at 185000 gives a difference of 184000, which
        /// already counts as expired.
        /// </summary>
        public bool Expired()
        {
            return RichTime.UnixTime() - CreatedAt >= ExpiresInMillis;
        }

        public override string ToString()
        {
            return ArenaId + ";" + BattleTag + ";" + CreatedAt;
        }
    }
}
