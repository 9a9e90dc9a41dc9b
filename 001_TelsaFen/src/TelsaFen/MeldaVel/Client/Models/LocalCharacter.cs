/*
 * Holds two separate deep copies of a character entity, Root and Current, so Current can change
 * while Root keeps the starting state.
 */
using TelsaFen.MeldaVel.Client.Settings;
using TelsaFen.MeldaVel.Protocol.Battle;
using TelsaFen.MeldaVel.Client.Util;

namespace TelsaFen.MeldaVel.Client.Models
{
    public class LocalCharacter
    {
        public LocalCharacter(CharacterEntity entity)
        {
            Current = RichThrift.DeepClone(entity);
            Root = RichThrift.DeepClone(entity);
        }

        public CharacterEntity Root { get; set; }
        public CharacterEntity Current { get; set; }
    }
}
