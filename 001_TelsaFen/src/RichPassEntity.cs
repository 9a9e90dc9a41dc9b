/*
 * Extension helpers over a pass entity's Players map, which is keyed by battle tag. One turns the
 * map into a snapshot of current creature specs; the other two pick out this client's player and
 * an opponent.
 */
using System.Collections.Generic;
using System.Linq;
using TelsaFen.MeldaVel.Protocol.Battle;
using TelsaFen.MeldaVel.Protocol.Queue;

/*
 * 
 * This does not consider multiple villains and similar scenarios.
 */

public static class RichPassEntity
{
    public static SnapshotEntity ToSnapshotCompat(this PassEntity entity)
    {
        SnapshotEntity result = new SnapshotEntity();
        Dictionary<string, CharacterEntity> characters = entity.Players.ToDictionary(entry => entry.Key, entry => entry.Value.Creature.Spec.CurrentSpec());

        result.Characters = characters;

        return result;
    }

    public static QueuePlayerEntity SelfPlayer(this PassEntity entity)
    {
        return entity.Players[entity.BattleTag];
    }

    public static QueuePlayerEntity VillainPlayer(this PassEntity entity)
    {
        // Takes the first other entry in dictionary enumeration order; with no other player, First
        // throws.
        return entity.Players.Where(e => e.Key != entity.BattleTag).Select(r => r.Value).First();
    }
}
