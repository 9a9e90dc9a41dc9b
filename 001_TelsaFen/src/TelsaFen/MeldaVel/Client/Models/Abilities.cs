/*
 * Static lookup helpers for skill cards. They turn a skill meta type, a rarity id or a speed into
 * a localized label through an NGettext catalog, or into a Resources path whose Sprite or prefab
 * is loaded asynchronously. Each sprite loader picks a path with an if-chain or a switch and hands
 * it to SpriteWhenLoaded, which wraps Resources.LoadAsync in a UniRx observable that emits the
 * asset once. Unmatched inputs go to a default branch rather than failing, but which default
 * applies differs from method to method.
 */
using System;
using TelsaFen.MeldaVel.Protocol.Battle;
using NGettext;
using UniRx;
using UnityEngine;
using Object = UnityEngine.Object;

namespace TelsaFen.MeldaVel.Client.Models {
    public static class Abilities {
        /// <summary>
        /// Rarity ids read by the text, shine, background and overlay lookups. Ids 1 and 2 have
        /// their own branches, and every other value, 3 or not, takes the R3 branch.
        /// </summary>
        public const int RarityR1Id = 1;
        public const int RarityR2Id = 2;
        public const int RarityR3Id = 3;

        public enum Speed {
            Fast = 0, Normal = 1, Slow = 3
        }

        /// <summary>
        /// Resources paths, relative to a Resources folder and without file extension, for the
        /// small card backgrounds, one per meta type.
        /// </summary>
        private const string AttackTypeSpritePath = "Ui/Commons/Card/Small/RedCardBgSmall";
        private const string HealTypeSpritePath = "Ui/Commons/Card/Small/GreenCardBgSmall";
        private const string BuffTypeSpritePath = "Ui/Commons/Card/Small/BlueCardBgSmall";
        private const string DebuffTypeSpritePath = "Ui/Commons/Card/Small/PurpleCardBgSmall";

        private const string AttackTypeMatchSpritePath = "Ui/Commons/Card/Battle/RedShine";
        private const string HealTypeMatchSpritePath = "Ui/Commons/Card/Battle/GreenShine";
        private const string BuffTypeMatchSpritePath = "Ui/Commons/Card/Battle/BlueShine";
        private const string DebuffTypeMatchSpritePath = "Ui/Commons/Card/Battle/PurpleShine";

        /// <summary>
        /// Shines chosen by rarity; the R2 path is the same string as DebuffTypeMatchSpritePath.
        /// </summary>
        private const string RarityTypeMatchSpritePathV2R1 = "Ui/Commons/Card/Battle/CommonShine";
        private const string RarityTypeMatchSpritePathV2R2 = "Ui/Commons/Card/Battle/PurpleShine";
        private const string RarityTypeMatchSpritePathV2R3 = "Ui/Commons/Card/Battle/OrangeShine";

        public const string AttackRibbon = "Ui/Commons/Card/Big/RibbonRed";
        public const string HealRibbon = "Ui/Commons/Card/Big/RibbonGreen";
        public const string BuffRibbon = "Ui/Commons/Card/Big/RibbonBlue";
        public const string DebuffRibbon = "Ui/Commons/Card/Big/RibbonOrange";
        public const string UniqueRibbon = "Ui/Commons/Card/Big/RibbonPurple";

        private const string IconPathFmt = "Skills/Icons/{0}";
        private const string FastSpeedIconPath = "Ui/Commons/Card/Speed/F";
        private const string NormalSpeedIconPath = "Ui/Commons/Card/Speed/N";
        private const string SlowSpeedIconPath = "Ui/Commons/Card/Speed/S";

        private const string CardRankFillIconPath = "Ui/Commons/Card/RankBar";
        private const string CardRankFillFullIconPath = "Ui/Commons/Card/RankBarFull";

        /// <summary>
        /// All four meta types share one prefab path, and the switch default uses it too, so every
        /// meta type loads the same prefab.
        /// </summary>
        private const string AttackTypeCardUseEffectPrefabPath = "Cards/UseCard";
        private const string HealTypeCardUseEffectPrefabPath = "Cards/UseCard";
        private const string BuffTypeCardUseEffectPrefabPath = "Cards/UseCard";
        private const string DebuffTypeCardUseEffectPrefabPath = "Cards/UseCard";


        private const string RarityBackgroudV2R1 = "Ui/Scenes/Creatures/StandardCardView/CommonCardBg";
        private const string RarityBackgroudV2R2 = "Ui/Scenes/Creatures/StandardCardView/PurpleCardBg";
        private const string RarityBackgroudV2R3 = "Ui/Scenes/Creatures/StandardCardView/OrangeCardBg";

        private const string RarityRankOverlayV2R1 = "Ui/Scenes/Creatures/StandardCardView/RankBarCommon";
        private const string RarityRankOverlayV2R2 = "Ui/Scenes/Creatures/StandardCardView/RankBarPurple";
        private const string RarityRankOverlayV2R3 = "Ui/Scenes/Creatures/StandardCardView/RankBarOrange";

        private const string RankSliderImageUpgrade = "Ui/Scenes/Creatures/StandardCardView/UpgradeBarGreen";
        private const string RankSliderImageNotUpgrade = "Ui/Scenes/Creatures/StandardCardView/UpgradeBarBlue";


        /// <summary>
        /// Heal, Buff and Debuff have their own keys; Attack and any other value are labelled with
        /// the "Attack" text.
        /// </summary>
        public static string TypeTextForType(SkillMetaType type, ICatalog catalog) {
            if (type == SkillMetaType.Heal) {
                return catalog.GetString("Heal");
            }
            else if (type == SkillMetaType.Buff) {
                return catalog.GetString("Buff");
            }
            else if (type == SkillMetaType.Debuff) {
                return catalog.GetString("Debuff");
            }
            else {
                return catalog.GetString("Attack");
            }
        }

        /// <summary>
        /// Id 1 gives "Common" and 2 gives "Rare"; any other id, for example 0 or 3, gives
        /// "Mystical".
        /// </summary>
        public static string RarityTextForRarity(int rariyType, ICatalog catalog) {
            if (rariyType == RarityR1Id) {
                return catalog.GetString("Common");
            }
            else if (rariyType == RarityR2Id) {
                return catalog.GetString("Rare");
            }
            else {
                return catalog.GetString("Mystical");
            }
        }
        public static Speed SpeedTypeForCastTime(int castTime) {
            return Speed.Slow;
        }

        /// <summary>
        /// Normal and Fast are matched explicitly; Slow and any other enum value get the "Slow"
        /// text.
        /// </summary>
        public static string SpeedTypeTitle(Speed type, ICatalog catalog) {
            if (type == Speed.Normal) {
                return catalog.GetString("Normal");
            }
            else if (type == Speed.Fast) {
                return catalog.GetString("Fast");
            }
            else {
                return catalog.GetString("Slow");
            }
        }

        /// <summary>
        /// Uses the same fallback as TypeTextForType: an unmatched meta type gets the red attack
        /// background.
        /// </summary>
        public static IObservable<Sprite> LoadSmallBackgroundForType(SkillMetaType type) {
            string path;

            if (type == SkillMetaType.Heal) {
                path = HealTypeSpritePath;
            }
            else if (type == SkillMetaType.Buff) {
                path = BuffTypeSpritePath;
            }
            else if (type == SkillMetaType.Debuff) {
                path = DebuffTypeSpritePath;
            }
            else {
                path = AttackTypeSpritePath;
            }

            return SpriteWhenLoaded(path);
        }

        /// <summary>
        /// Chooses a battle shine by meta type, with attack as the fallback;
        /// LoadMatchedShineForTypeV2 chooses by rarity instead.
        /// </summary>
        public static IObservable<Sprite> LoadMatchedShineForType(SkillMetaType type) {
            string path;

            if (type == SkillMetaType.Heal) {
                path = HealTypeMatchSpritePath;
            }
            else if (type == SkillMetaType.Buff) {
                path = BuffTypeMatchSpritePath;
            }
            else if (type == SkillMetaType.Debuff) {
                path = DebuffTypeMatchSpritePath;
            }
            else {
                path = AttackTypeMatchSpritePath;
            }

            return SpriteWhenLoaded(path);
        }

        /// <summary>
        /// Shares the R3 fallback with the other rarity lookups, so for example id 7 loads the
        /// orange shine.
        /// </summary>
        public static IObservable<Sprite> LoadMatchedShineForTypeV2(int rarityId) {
            string path;

            if (rarityId == RarityR1Id) {
                path = RarityTypeMatchSpritePathV2R1;
            }
            else if (rarityId == RarityR2Id) {
                path = RarityTypeMatchSpritePathV2R2;
            }
            else {
                path = RarityTypeMatchSpritePathV2R3;
            }

            return SpriteWhenLoaded(path);
        }

        /// <summary>
        /// Fast and Normal are tested first; everything else maps to the S icon.
        /// </summary>
        public static IObservable<Sprite> LoadSpeedIcon(Speed type) {
            string path;

            if (type == Speed.Fast) {
                path = FastSpeedIconPath;
            }
            else if (type == Speed.Normal) {
                path = NormalSpeedIconPath;
            }
            else {
                path = SlowSpeedIconPath;
            }

            return SpriteWhenLoaded(path);
        }

        /// <summary>
        /// Icons are addressed by numeric id; for example, typeId 42 loads "Skills/Icons/42".
        /// </summary>
        public static IObservable<Sprite> LoadIcon(int typeId) {
            string path = string.Format(IconPathFmt, typeId);
            return SpriteWhenLoaded(path);
        }

        public static IObservable<Sprite> LoadRankBarSprite(bool isFull) {
            string path = CardRankFillIconPath;
            if (isFull) {
                path = CardRankFillFullIconPath;
            }

            return SpriteWhenLoaded(path);
        }

        /// <summary>
        /// The switch's default is the purple unique ribbon, so values outside the four named meta
        /// types get UniqueRibbon instead of the attack fallback used by the if-chains.
        /// </summary>
        public static IObservable<Sprite> LoadMetaTypeRibbon(SkillMetaType metaType) {
            string path;
            switch (metaType) {
                case SkillMetaType.Attack:
                    path = AttackRibbon;
                    break;
                case SkillMetaType.Heal:
                    path = HealRibbon;
                    break;
                case SkillMetaType.Buff:
                    path = BuffRibbon;
                    break;
                case SkillMetaType.Debuff:
                    path = DebuffRibbon;
                    break;
                default:
                    path = UniqueRibbon;
                    break;
            }

            return SpriteWhenLoaded(path);
        }

        public static IObservable<GameObject> FetchSkillUseEffectPrefabForMetaType(SkillMetaType metaType) {
            string path;
            switch (metaType) {
                case SkillMetaType.Attack:
                    path = AttackTypeCardUseEffectPrefabPath;
                    break;
                case SkillMetaType.Heal:
                    path = HealTypeCardUseEffectPrefabPath;
                    break;
                case SkillMetaType.Buff:
                    path = BuffTypeCardUseEffectPrefabPath;
                    break;
                case SkillMetaType.Debuff:
                    path = DebuffTypeCardUseEffectPrefabPath;
                    break;
                default:
                    path = "Cards/UseCard";
                    break;
            }

            // Follows the same load pattern as SpriteWhenLoaded but typed to GameObject.
            // Subscribers receive the prefab asset itself and have to instantiate it.
            return ((ResourceRequest) Resources.LoadAsync<GameObject>(path)).AsObservable().Select(r => {
                var castedR = r as ResourceRequest;
                return castedR.asset as GameObject;
            });
        }

        /// <summary>
        /// Rarity 1 and 2 get the common and purple backgrounds; anything else gets the orange one.
        /// </summary>
        public static IObservable<Sprite> LoadRarityBackgroundV2(int rariyType) {
            string path;

            if (rariyType == RarityR1Id) {
                path = RarityBackgroudV2R1;
            }
            else if (rariyType == RarityR2Id) {
                path = RarityBackgroudV2R2;
            }
            else {
                path = RarityBackgroudV2R3;
            }

            return SpriteWhenLoaded(path);
        }

        /// <summary>
        /// Rank bar overlay tinted per rarity, with the same split: 1, 2, anything else.
        /// </summary>
        public static IObservable<Sprite> LoadRankTextOverlayV2(int rariyType) {
            string path;

            if (rariyType == RarityR1Id) {
                path = RarityRankOverlayV2R1;
            }
            else if (rariyType == RarityR2Id) {
                path = RarityRankOverlayV2R2;
            }
            else {
                path = RarityRankOverlayV2R3;
            }

            return SpriteWhenLoaded(path);
        }


        /// <summary>
        /// Green bar when isUpgrade is true, blue otherwise.
        /// </summary>
        public static IObservable<Sprite> LoadRankSliderImage(bool isUpgrade) {
            string path = isUpgrade ? RankSliderImageUpgrade : RankSliderImageNotUpgrade;
            return SpriteWhenLoaded(path);
        }

        private static IObservable<Sprite> SpriteWhenLoaded(string path) {
            // Resources.LoadAsync starts when this method is called, not on subscription. The
            // observable emits once the request is done. The as casts give null instead of
            // throwing, so an absent or non-Sprite asset reaches subscribers as a null Sprite.
            return ((ResourceRequest) Resources.LoadAsync<Sprite>(path)).AsObservable().Select(r => {
                var castedR = r as ResourceRequest;
                return castedR.asset as Sprite;
            });
        }
    }
}
