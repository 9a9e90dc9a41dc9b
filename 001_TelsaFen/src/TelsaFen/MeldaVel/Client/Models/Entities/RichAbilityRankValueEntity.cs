/*
 * Turns a rank's value change into an absolute amount. Flat diffs pass through; others are a
 * percentage of current rounded up, e.g. 10 of 45 gives 5 and -10 gives -4.
 */
using System;
using TelsaFen.MeldaVel.Protocol.Abilities;

namespace TelsaFen.MeldaVel.Client.Models.Entities
{
    public static class RichAbilityRankValueEntity
    {
        public static int ValueDiffAbsolute(this AbilityRankValueEntity entity, int current)
        {
            if (AbilityRankValueType.Flat == entity.ValueType)
                return entity.ValueDiff;

            return (int) Math.Ceiling(current * (entity.ValueDiff / 100d));
        }
    }
}
