/*
 * Classifies skills by the stats their effects change. LocalMetaType fills in a meta type only
 * when the stored one is Unknown, deriving it from the first effect that names a known stat.
 * HasEffectOfType gathers the derived type of every effect and ignores the stored meta type. Both
 * map effects the same way: health becomes Heal when added and Attack otherwise, and every other
 * known stat becomes Buff when added and Debuff otherwise.
 */
using TelsaFen.MeldaVel.Protocol.Battle;
using System.Collections.Generic;
using TelsaFen.MeldaVel.Client.Util;

namespace TelsaFen.MeldaVel.Client.Models.Entities
{
    public static class RichSkillEntity
    {
        public static SkillMetaType LocalMetaType(this SkillEntity entity)
        {
            // A known MetaType is returned as is, even when the effects would suggest another
            // type; null or empty effects also fall through to it.
            if (SkillMetaType.Unknown == entity.MetaType && false == entity.Effects.IsNullOrEmpty())
            {
                // Effect order decides the result, because the loop returns on the first effect
                // whose TargetParameter is one of the six names. A skill with a health subtract
                // followed by an attack add is therefore Attack here. Effects with other names are
                // skipped, and if none match, Unknown is returned.
                foreach (EffectEntity effect in entity.Effects)
                {
                    if ("health" == effect.TargetParameter)
                        return EffectChangeType.Add == effect.ChangeType ? SkillMetaType.Heal : SkillMetaType.Attack;
                    if ("resource" == effect.TargetParameter)
                        return EffectChangeType.Add == effect.ChangeType ? SkillMetaType.Buff : SkillMetaType.Debuff;
                    if ("attack" == effect.TargetParameter)
                    {
                        // Both target branches give the same type, so for attack, defence, speed
                        // and rps the target does not change the result.
                        if (EffectTarget.Self == effect.Target)
                            return EffectChangeType.Add == effect.ChangeType ? SkillMetaType.Buff : SkillMetaType.Debuff;
                        else
                            return EffectChangeType.Add == effect.ChangeType ? SkillMetaType.Buff : SkillMetaType.Debuff;
                    }
                    if ("defence" == effect.TargetParameter)
                    {
                        if (EffectTarget.Self == effect.Target)
                            return EffectChangeType.Add == effect.ChangeType ? SkillMetaType.Buff : SkillMetaType.Debuff;
                        else
                            return EffectChangeType.Add == effect.ChangeType ? SkillMetaType.Buff : SkillMetaType.Debuff;
                    }
                    if ("speed" == effect.TargetParameter)
                    {
                        if (EffectTarget.Self == effect.Target)
                            return EffectChangeType.Add == effect.ChangeType ? SkillMetaType.Buff : SkillMetaType.Debuff;
                        else
                            return EffectChangeType.Add == effect.ChangeType ? SkillMetaType.Buff : SkillMetaType.Debuff;
                    }
                    if ("rps" == effect.TargetParameter)
                    {
                        if (EffectTarget.Self == effect.Target)
                            return EffectChangeType.Add == effect.ChangeType ? SkillMetaType.Buff : SkillMetaType.Debuff;
                        else
                            return EffectChangeType.Add == effect.ChangeType ? SkillMetaType.Buff : SkillMetaType.Debuff;
                    }
                }
            }

            return entity.MetaType;
        }

        public static bool HasEffectOfType(this SkillEntity entity, SkillMetaType requestedType)
        {
            // A set is used because several effects can map to the same type and only membership
            // matters.
            HashSet<SkillMetaType> requestedTypes = new HashSet<SkillMetaType>();

            // No effects means no type can match, so the answer is false for every requested type.
            if (entity.Effects.IsNullOrEmpty())
                return false;

            // collect all values
            foreach (EffectEntity effect in entity.Effects)
            {
                // Unlike LocalMetaType, every effect is visited, so a health subtract followed by
                // an attack add yields both Attack and Buff and matches either request. Names
                // compare ordinally and case-sensitively, so "Health" adds nothing.
                if ("health" == effect.TargetParameter)
                    requestedTypes.Add(EffectChangeType.Add == effect.ChangeType ? SkillMetaType.Heal : SkillMetaType.Attack);
                else if ("resource" == effect.TargetParameter)
                    requestedTypes.Add(EffectChangeType.Add == effect.ChangeType ? SkillMetaType.Buff : SkillMetaType.Debuff);
                else if ("attack" == effect.TargetParameter)
                {
                    if (EffectTarget.Self == effect.Target)
                        requestedTypes.Add(EffectChangeType.Add == effect.ChangeType ? SkillMetaType.Buff : SkillMetaType.Debuff);
                    else
                        requestedTypes.Add(EffectChangeType.Add == effect.ChangeType ? SkillMetaType.Buff : SkillMetaType.Debuff);
                }
                else if ("defence" == effect.TargetParameter)
                {
                    if (EffectTarget.Self == effect.Target)
                        requestedTypes.Add(EffectChangeType.Add == effect.ChangeType ? SkillMetaType.Buff : SkillMetaType.Debuff);
                    else
                        requestedTypes.Add(EffectChangeType.Add == effect.ChangeType ? SkillMetaType.Buff : SkillMetaType.Debuff);
                }
                else if ("speed" == effect.TargetParameter)
                {
                    if (EffectTarget.Self == effect.Target)
                        requestedTypes.Add(EffectChangeType.Add == effect.ChangeType ? SkillMetaType.Buff : SkillMetaType.Debuff);
                    else
                        requestedTypes.Add(EffectChangeType.Add == effect.ChangeType ? SkillMetaType.Buff : SkillMetaType.Debuff);
                }
                else if ("rps" == effect.TargetParameter)
                {
                    if (EffectTarget.Self == effect.Target)
                        requestedTypes.Add(EffectChangeType.Add == effect.ChangeType ? SkillMetaType.Buff : SkillMetaType.Debuff);
                    else
                        requestedTypes.Add(EffectChangeType.Add == effect.ChangeType ? SkillMetaType.Buff : SkillMetaType.Debuff);
                }
            }

            return requestedTypes.Contains(requestedType);
        }
    }
}
