/*
 * Loads and caches the icons and effect prefabs for a skill from Resources, under paths built from
 * the skill id. NewInstance builds a renderer and stores it in a static dictionary keyed by id.
 * ForSkill later reads that dictionary, so NewInstance must run for an id before ForSkill can
 * return it. Abilities and combos share the one dictionary.
 */
using TelsaFen.MeldaVel.Protocol.Abilities;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Models
{
    public class SkillRender
    {
        /// <summary>
        /// Static, so entries last for the process; a later NewInstance for the same id, ability or
        /// combo, replaces the stored renderer.
        /// </summary>
        private static Dictionary<int, SkillRender> rendererById = new Dictionary<int, SkillRender>();
        private const string IconFolderPath = "Skills/Icons/";
        private const string SkillFolderPath = "Skills/";
        private const string PrefabFolderPath = "prefab/";
        private const string FxName = "applyFx";
        private const string Sfxname = "applySfx";
        private const string CastFxName = "castFx";
        private const string CastSfxname = "castSfx";
        /// <summary>
        /// Four slots: index 0 is the base icon and indexes 1 to 3 hold the icons for 2 to 4 cards.
        /// The public constructor leaves the array null, so only renderers built by LoadRenderer
        /// can serve Icon.
        /// </summary>
        private Sprite[] optIcons;

        public SkillRender()
        {
        }

        public Sprite Icon
        {
            get
            {
                return optIcons[0];
            }
        }

        public Sprite ComboIcon(int cards)
        {
            // Only 2, 3 or 4 cards pick a combo slot, e.g. 3 cards reads index 2; any other count
            // falls back to the base icon.
            if (cards < 2 || cards > 4)
            {
                return Icon;
            }

            return optIcons[cards - 1];
        }

        public GameObject ApplyFxPrefab { get; set; }
        public GameObject ApplySoundPrefab { get; set; }
        public GameObject CastFxPrefab { get; set; }
        public GameObject CastSoundPrefab { get; set; }
        public string AnimationTrigger { get; set; }

        public static SkillRender ForSkill(int skillId)
        {
            if (rendererById.ContainsKey(skillId))
            {
                return rendererById[skillId];
            }

            // Returns null rather than throwing, so callers get null for an id that NewInstance
            // has not loaded.
            Debug.LogWarning("RENDERER FOR SKILL " + skillId + " NOT INITIALIZED");
            return null;
        }

        public static SkillRender NewInstance(AbilityEntity ability)
        {
            var skillId = ability.Spec.Current.Id;
            var renderer = LoadRenderer(skillId, false);
            rendererById[skillId] = renderer;
            return renderer;
        }

        public static SkillRender NewInstance(ComboSpecEntity spec)
        {
            var skillId = spec.Current.Id;
            var renderer = LoadRenderer(skillId, true);
            rendererById[skillId] = renderer;
            return renderer;
        }

        private static SkillRender LoadRenderer(int skillId, bool isCombo)
        {
            SkillRender renderer = new SkillRender();

            var iconPath = $"{IconFolderPath}{skillId}";
            if (isCombo)
            {
                // Combo icons come from files suffixed _2 to _4, e.g. skill 42 with 3 cards loads
                // Skills/Icons/42_3 into index 2.
                renderer.optIcons = new Sprite[4];
                renderer.optIcons[0] = Resources.Load(iconPath, typeof(Sprite)) as Sprite;
                for (int i = 2; i <= 4; i++)
                {
                    var iconPathCombo = string.Format("{0}_{1}", iconPath, i);
                    renderer.optIcons[i-1] = Resources.Load(iconPathCombo, typeof(Sprite)) as Sprite;
                }
            }
            else
            {
                // Plain abilities reuse one sprite in all four slots, so ComboIcon returns the
                // base icon for any count.
                renderer.optIcons = Enumerable.Repeat(Resources.Load(iconPath, typeof(Sprite)) as Sprite, 4).ToArray();
            }

            // Each prefab sits at Skills/{id}/prefab/{name}, e.g. Skills/42/prefab/applyFx; a
            // missing one leaves its property null.
            string applyFxPath = $"{SkillFolderPath}{skillId}/{PrefabFolderPath}{FxName}";
            renderer.ApplyFxPrefab = Resources.Load(applyFxPath, typeof(GameObject)) as GameObject;

            string applySfxPath = $"{SkillFolderPath}{skillId}/{PrefabFolderPath}{Sfxname}";
            renderer.ApplySoundPrefab = Resources.Load(applySfxPath, typeof(GameObject)) as GameObject;

            string castFxPath = $"{SkillFolderPath}{skillId}/{PrefabFolderPath}{CastFxName}";
            renderer.CastFxPrefab = Resources.Load(castFxPath, typeof(GameObject)) as GameObject;

            string castSfxPath = $"{SkillFolderPath}{skillId}/{PrefabFolderPath}{CastSfxname}";
            renderer.CastSoundPrefab = Resources.Load(castSfxPath, typeof(GameObject)) as GameObject;

            return renderer;
        }
    }
}
