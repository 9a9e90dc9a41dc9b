/*
 * Holds the key strings for notification data fields and turns a PlayerMessageType into the text
 * of its numeric value.
 */
using TelsaFen.MeldaVel.Protocol.Players;

namespace TelsaFen.MeldaVel.Client.Models
{
    public class Notifies
    {
        public static string TypeKey = "data_mf_type";
        public static string SenderNameKey = "data_mf_sender_display_name";
        public static string SenderIdKey = "data_mf_sender_player_id";

        public Notifies()
        {
        }

        public static string FetchMessageType(PlayerMessageType type)
        {
            // Casting to int first makes the result the number, e.g. a value of 3 gives "3", not
            // the enum name.
            return ((int) type).ToString();
        }
    }
}
