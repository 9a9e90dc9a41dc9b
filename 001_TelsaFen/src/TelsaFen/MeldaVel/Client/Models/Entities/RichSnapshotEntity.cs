/*
 * Extension helpers that classify battle snapshots by their fields, plus a one-line dump for
 * logging. A master packet has a nonzero TimeLeft and a diff has a zero TimeLeft, so no snapshot
 * is both. The ready and final flags come from Metadata and are false when Metadata is absent.
 */
using System.Collections.Generic;
using System.Text;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Battle;

namespace TelsaFen.MeldaVel.Client.Models.Entities
{
    public static class RichSnapshotEntity
    {
        public static bool IsMasterPacket(this SnapshotEntity entity)
        {
            return 0 != entity.TimeLeft;
        }

        public static bool IsAction(this SnapshotEntity entity)
        {
            return null != entity.Action;
        }

        public static bool IsDiff(this SnapshotEntity entity)
        {
            // Example: TimeLeft 0 with characters is a diff. TimeLeft 0 with no characters is
            // neither a diff nor a master packet.
            return !entity.Characters.IsNullOrEmpty() && 0 == entity.TimeLeft;
        }

        public static bool HasMetadata(this SnapshotEntity entity)
        {
            return null != entity.Metadata;
        }

        public static bool IsReadyPacket(this SnapshotEntity entity)
        {
            return null != entity.Metadata && entity.Metadata.ReadyPacket;
        }

        public static bool IsFinalPacket(this SnapshotEntity entity)
        {
            return null != entity.Metadata && entity.Metadata.FinalPacket;
        }

        /// <summary>
        /// Produces output such as "s: utcAt-&gt;X timeLeft-&gt;Y action-&gt;[A] character[k]: V ".
        /// The action and character parts are left out when they are absent, and values print
        /// through their own ToString.
        /// </summary>
        public static string Prettify(this SnapshotEntity entity)
        {
            var sb = new StringBuilder("s: ");
            sb.Append("utcAt->");
            sb.Append(entity.UtcAt);
            sb.Append(" ");

            sb.Append("timeLeft->");
            sb.Append(entity.TimeLeft);
            sb.Append(" ");

            if (null != entity.Action)
            {
                sb.Append("action->[");
                sb.Append(entity.Action);
                sb.Append("] ");
            }

            if (!entity.Characters.IsNullOrEmpty())
            {
                foreach (KeyValuePair<string, CharacterEntity> pair in entity.Characters)
                {
                    sb.Append("character[");
                    sb.Append(pair.Key);
                    sb.Append("]: ");
                    sb.Append(pair.Value);
                    sb.Append(" ");
                }
            }

            return sb.ToString();
        }
    }
}
