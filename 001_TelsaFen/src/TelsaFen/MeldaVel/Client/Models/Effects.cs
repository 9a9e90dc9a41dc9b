/*
 * Picks a stat icon sprite for an effect value string by substring tests, checked in a fixed
 * order: health, power, lower, defence, resource, attack. Within a matched group, a "-" anywhere
 * in the value selects the decrease variant, otherwise the positive one. A value that matches no
 * group returns null.
 */
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Models
{
    public static class Effects
    {
        public static Sprite IconForEffectValue(string value)
        {
            // Matching is ordinal and case-sensitive, and the first group hit wins. A value
            // containing both "lower" and "attack" therefore takes the lower branch and never
            // reaches the attack one.
            if (value.Contains("health"))
            {
                // The dash test covers the whole string, not just a leading sign, so
                // "health-bonus" also counts as a decrease.
                if (value.Contains("-"))
                {
                    return Resources.Load<Sprite>("Ui/Scenes/Creatures/CharacterInfo/DecreaseHealthIcon");
                }
                else
                {
                    return Resources.Load<Sprite>("Ui/Scenes/Creatures/CharacterInfo/HealthIcon");
                }

            }
            else if (value.Contains("power"))
            {
                if (value.Contains("-"))
                {
                    // Each call loads synchronously through Resources.Load, with nothing cached in
                    // this code between calls.
                    return Resources.Load<Sprite>("Ui/Scenes/Creatures/CharacterInfo/AmplifiedAttackIcon");
                }
                else
                {
                    return Resources.Load<Sprite>("Ui/Scenes/Creatures/CharacterInfo/HealthIcon");
                }
            }
            else if (value.Contains("lower"))
            {
                if (value.Contains("-"))
                {
                    return Resources.Load<Sprite>("Ui/Scenes/Creatures/CharacterInfo/DecreasedAttackIcon");
                }
                else
                {
                    return Resources.Load<Sprite>("Ui/Scenes/Creatures/CharacterInfo/HealthIcon");
                }
            }
            else if (value.Contains("defence"))
            {
                if (value.Contains("-"))
                {
                    return Resources.Load<Sprite>("Ui/Scenes/Creatures/CharacterInfo/DecreaseDefenceIcon");
                }
                else
                {
                    return Resources.Load<Sprite>("Ui/Scenes/Creatures/CharacterInfo/DefenceIcon");
                }
            }
            else if (value.Contains("resource"))
            {
                if (value.Contains("-"))
                {
                    return Resources.Load<Sprite>("Ui/Scenes/Creatures/CharacterInfo/DecreaseResourceIcon");
                }
                else
                {
                    return Resources.Load<Sprite>("Ui/Scenes/Creatures/CharacterInfo/ResourceIcon");
                }
            }
            else if (value.Contains("attack"))
            {
                if (value.Contains("-"))
                {
                    return Resources.Load<Sprite>("Ui/Scenes/Creatures/CharacterInfo/DecreaseAttackIcon");
                }
                else
                {
                    return Resources.Load<Sprite>("Ui/Scenes/Creatures/CharacterInfo/AttackIcon");
                }
            }

            return null;
        }
    }
}
