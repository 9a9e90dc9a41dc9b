/*
 * Derives a creature's current stats by adding the per-stat diff onto the root spec. For example,
 * root Attack 10 with diff Attack -3 gives 7. Id and MaxSkills come from the root alone.
 */
using TelsaFen.MeldaVel.Protocol.Battle;
using TelsaFen.MeldaVel.Protocol.Creatures;

public static class RichCreatureSpecEntity
{
    public static CharacterEntity CurrentSpec(this CreatureSpecEntity entity)
    {
        CharacterEntity root = entity.Root;
        CharacterEntity diff = entity.Diff;

        CharacterEntity result = new CharacterEntity()
        {
            Id = root.Id,

            Health = root.Health + diff.Health,
            Resource = root.Resource + diff.Resource,
            Attack = root.Attack + diff.Attack,
            Defence = root.Defence + diff.Defence,
            Rps = root.Rps + diff.Rps,

            MaxSkills = root.MaxSkills
        };

        return result;
    }
}
