/*
 * Builds and fills one effect cell from a Resources prefab, showing an effect's target, optional
 * apply time, optional duration and a value row, each with an optional difference beside the
 * current figure. NewInstance loads and instantiates the prefab and hands it to ApplyContent,
 * which reads the serialized references from the cell's own component and writes translated,
 * upper-cased text. Times arrive in milliseconds and are shown in seconds, and a non-zero
 * difference swaps the row background for an upgrade sprite chosen by BgForInnerCell. The value
 * row's title comes from TitleForEffectValue, keyed by the change sign plus the target parameter.
 */
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Battle;
using NGettext;
using UnityEngine;
using UnityEngine.UI;

namespace TelsaFen.MeldaVel.Client.Scenes.Abilities.Views
{
    public class AbilityEffectViewBehaviour : MonoBehaviour
    {
        public const string PrefabPath = "Ui/Prefabs/Cards/EffectCellPrefab";

        /// <summary>
        /// Sentinel values: an ApplyTime of -1 hides the apply-time row and an EffectTime of -1
        /// hides the duration row.
        /// </summary>
        private const int ApplyTimeInstant = -1;
        private const int EffectTimePermanent = -1;

        /// <summary>
        /// Serialized references, grouped per row: target, apply time, duration, interrupt and
        /// value; ApplyContent writes into them after instantiation.
        /// </summary>
        [SerializeField]
        private GameObject targetLayout;
        [SerializeField]
        private Image targetImage;
        [SerializeField]
        private Text targetTitleText;
        [SerializeField]
        private Text targetValueText;

        [SerializeField]
        private GameObject applyTimeLayout;
        [SerializeField]
        private Image applyTimeImage;
        [SerializeField]
        private Text applyTimeTitleText;
        [SerializeField]
        private Text applyTimeValueText;
        [SerializeField]
        private Text applyTimePlusText;
        [SerializeField]
        private Text applyTimeValueNxtText;

        [SerializeField]
        private GameObject castTimeLayout;
        [SerializeField]
        private Image castTimeImage;
        [SerializeField]
        private Text castTimeTitleText;
        [SerializeField]
        private Text castTimeValueText;
        [SerializeField]
        private Text castTimePlusText;
        [SerializeField]
        private Text castTimeValueNxtText;

        [SerializeField]
        private GameObject interruptLayout;
        [SerializeField]
        private Image interruptImage;
        [SerializeField]
        private Text interruptTitleText;
        [SerializeField]
        private Text interruptValueText;

        [SerializeField]
        private GameObject valueLayout;
        [SerializeField]
        private Image valueImage;
        [SerializeField]
        private Text valueTitleText;
        [SerializeField]
        private Text valueValueText;
        [SerializeField]
        private Text valuePlusText;
        [SerializeField]
        private Text valueValueNxtText;

        /// <summary>
        /// Returns null when no prefab is found under PrefabPath; otherwise the new cell is placed
        /// at the world origin with no rotation and is already filled.
        /// </summary>
        public static GameObject NewInstance(EffectEntity current, double applyTimeDiff, double effectTimeDiff, int valueDiff)
        {
            GameObject prefab = Resources.Load(PrefabPath) as GameObject;
            if (null != prefab)
            {
                GameObject layout = Instantiate(prefab,
                    Vector3.zero, Quaternion.identity);
                if (null != layout)
                {
                    ApplyContent(layout, current, applyTimeDiff, effectTimeDiff, valueDiff);
                    return layout;
                }
            }
            return null;
        }

        public static void ApplyContent(GameObject layout, EffectEntity current, double applyTimeDiff, double effectTimeDiff, int valueDiff)
        {
            ICatalog catalog = Messages.UnsafeInstance().Catalog;
            // The component is looked up on the given object; if it is absent the method does
            // nothing, so a cell from another prefab is left untouched.
            AbilityEffectViewBehaviour behaviour = layout.GetComponent<AbilityEffectViewBehaviour>();
            if ((null != behaviour))
            {
                behaviour.targetTitleText.text = catalog.GetString("Target").ToUpper();
                // Only EffectTarget.Self shows YOU; every other target shows ENEMY.
                behaviour.targetValueText.text = current.Target == EffectTarget.Self
                    ? catalog.GetString("You").ToUpper() : catalog.GetString("Enemy").ToUpper();
                if (current.ApplyTime == ApplyTimeInstant)
                {
                    GameObjects.NotActive(behaviour.applyTimeLayout);
                }
                else
                {
                    // The plus text is switched on here with the row and switched off again below
                    // when there is no apply-time difference.
                    GameObjects.Active(behaviour.applyTimeLayout, behaviour.applyTimePlusText.gameObject);
                    // Milliseconds to seconds with format 0.#: an ApplyTime of 1500 shows as 1.5
                    // followed by the translated SEC, and 2000 shows as 2.
                    float applyTimeOrig = ((float)current.ApplyTime) / 1000f;
                    behaviour.applyTimeTitleText.text = catalog.GetString(
                        "Apply Time").ToUpper();
                    behaviour.applyTimeValueText.text = applyTimeOrig.ToString("0.#")
                        + " " + catalog.GetString("Sec").ToUpper();
                    // A difference within 0.000001 of zero counts as none; the check runs on the
                    // raw millisecond value.
                    if (!RichNumber.IsEqualsDouble(applyTimeDiff, 0d, 0.000001))
                    {
                        GameObjects.Active(behaviour.applyTimeValueNxtText.gameObject);
                        double applyTimeDiffSec = applyTimeDiff / 1000d;
                        // The section format keeps one optional decimal for both signs and prints
                        // a leading minus for negatives, so a diff of 500 shows 0.5 and -500 shows
                        // -0.5.
                        behaviour.applyTimeValueNxtText.text = applyTimeDiffSec.ToString("0.#;-0.#");
                        Image bg = behaviour.applyTimeLayout.GetComponent<Image>();
                        // A changed apply time uses the non-bottom upgrade underlay; the
                        // rounded-bottom variants are requested only by the value row.
                        bg.sprite = behaviour.BgForInnerCell(true);
                    }
                    else
                    {
                        GameObjects.NotActive(behaviour.applyTimeValueNxtText.gameObject,
                            behaviour.applyTimePlusText.gameObject);
                    }
                }

                if (current.EffectTime == EffectTimePermanent)
                {
                    GameObjects.NotActive(behaviour.castTimeLayout);
                }
                else
                {
                    // Unlike the apply-time row, the plus text here is switched on only together
                    // with a non-zero difference.
                    GameObjects.Active(behaviour.castTimeLayout);
                    // Same millisecond-to-second conversion as above, e.g. an EffectTime of 3000
                    // shows 3 SEC.
                    float castTimerOrig = ((float)current.EffectTime) / 1000f;
                    behaviour.castTimeTitleText.text = catalog.GetString("Duration").ToUpper();
                    behaviour.castTimeValueText.text = castTimerOrig.ToString("0.#") + " "
                        + catalog.GetString("Sec").ToUpper();
                    if (!RichNumber.IsEqualsDouble(effectTimeDiff, 0d, 0.000001))
                    {
                        GameObjects.Active(behaviour.castTimeValueNxtText.gameObject,
                            behaviour.castTimePlusText.gameObject);
                        double castTimerDiffSec = effectTimeDiff / 1000d;
                        behaviour.castTimeValueNxtText.text = castTimerDiffSec.ToString("0.#;-0.#");
                        Image bg = behaviour.castTimeLayout.GetComponent<Image>();
                        bg.sprite = behaviour.BgForInnerCell(true);
                    }
                    else
                    {
                        GameObjects.NotActive(behaviour.castTimeValueNxtText.gameObject,
                            behaviour.castTimePlusText.gameObject);
                    }
                }

                // The interrupt row is hidden for every effect.
                GameObjects.NotActive(behaviour.interruptLayout);
                // Any change type other than Add prefixes a minus, so a non-Add change on health
                // gives the key -health, which TitleForEffectValue turns into DAMAGE; the same key
                // picks the icon.
                string valueChangeType = current.ChangeType == EffectChangeType.Add ?
                    "" : "-";
                behaviour.valueValueText.text = current.Value.ToString();
                behaviour.valueTitleText.text = behaviour.TitleForEffectValue(
                    valueChangeType + current.TargetParameter, catalog);
                behaviour.valueImage.sprite = Models.Effects.IconForEffectValue(
                    valueChangeType + current.TargetParameter);
                // Resizes the image to the newly assigned sprite's own pixel size.
                behaviour.valueImage.SetNativeSize();
                // Both branches pass isBottom, so this row always gets a rounded-bottom underlay,
                // the upgrade one only for a non-zero valueDiff.
                if (valueDiff != 0)
                {
                    behaviour.valueValueNxtText.text = valueDiff.ToString();
                    Image bg = behaviour.valueLayout.GetComponent<Image>();
                    bg.sprite = behaviour.BgForInnerCell(true, true);
                }
                else
                {
                    GameObjects.NotActive(behaviour.valueValueNxtText.gameObject,
                        behaviour.valuePlusText.gameObject);
                    Image bg = behaviour.valueLayout.GetComponent<Image>();
                    bg.sprite = behaviour.BgForInnerCell(false, true);
                }
            }
        }

        /// <summary>
        /// Maps the key built in ApplyContent to a translated, upper-cased title by ordinal,
        /// case-sensitive substring tests in a fixed order, so the first parameter found wins and a
        /// minus anywhere in the key selects the decrease label. Keys matching none give UNKNOWN;
        /// rps gives the same label either way.
        /// </summary>
        private string TitleForEffectValue(string value, ICatalog catalog)
        {
            if (value.Contains("health"))
            {
                if (value.Contains("-")) return catalog.GetString(
                    "Damage").ToUpper();
                else return catalog.GetString("Heal").ToUpper();
            }
            else if (value.Contains("defence"))
            {
                if (value.Contains("-")) return catalog.GetString(
                    "Vulnerability").ToUpper();
                else return catalog.GetString("Defence").ToUpper();
            }
            else if (value.Contains("speed"))
            {
                if (value.Contains("-")) return catalog.GetString(
                    "Slow").ToUpper();
                else return catalog.GetString("Speed").ToUpper();
            }
            else if (value.Contains("resource"))
            {
                if (value.Contains("-")) return catalog.GetString("Burn").ToUpper();
                else return catalog.GetString("Mana").ToUpper();
            }
            else if (value.Contains("attack"))
            {
                if (value.Contains("-")) return catalog.GetString(
                    "Weakness").ToUpper();
                else return catalog.GetString("Attack").ToUpper();
            }
            else if (value.Contains("rps"))
            {
                if (value.Contains("-")) return catalog.GetString(
                    "Rps").ToUpper();
                else return catalog.GetString("Rps").ToUpper();
            }
            else
            {
                return catalog.GetString("Unknown").ToUpper();
            }
        }

        /// <summary>
        /// Chooses one of four underlay sprites by the two flags and loads it from Resources on
        /// every call; a missing path yields null.
        /// </summary>
        private Sprite BgForInnerCell(bool isUpgrade, bool isBottom = false)
        {
            if (isBottom)
            {
                if (isUpgrade) return Resources.Load<Sprite>(
                    "Ui/Scenes/Creatures/CharacterInfo/StatUnderlayUpgradeRoundedBottom");
                else return Resources.Load<Sprite>(
                    "Ui/Scenes/Creatures/CharacterInfo/StatUnderlayRoundedBottom");
            }
            else
            {
                if (isUpgrade) return Resources.Load<Sprite>(
                    "Ui/Scenes/Creatures/CharacterInfo/StatUnderlayUpgrade");
                else return Resources.Load<Sprite>(
                    "Ui/Scenes/Creatures/CharacterInfo/StatUnderlay");
            }
        }
    }
}
