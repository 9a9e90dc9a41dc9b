/*
 * Fills a loading screen, made of a hint or status line, a progress slider with a text readout, an
 * error action button and a dialog that asks before downloading over a mobile carrier. Each frame,
 * Update works in one of two modes. While a bundle list is tracked it shows summed download
 * megabytes. Otherwise it estimates progress from elapsed time against an expected loading time,
 * raised by any floor set from outside. Callers switch modes with StartTrackingBundles and
 * StopTrackingBundles, restart the estimate with ClearProgress and raise the floor with the Show
 * methods, and Start must run first because it sets the catalog and fills the hints.
 */
using System;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Creatures;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace TelsaFen.MeldaVel.Client.Scenes.Abilities
{
    public class CreatureDetailsLayerBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Plain Subject, so only observers already subscribed to BackReceiver when a click arrives
        /// receive it; earlier clicks are not replayed.
        /// </summary>
        private readonly ISubject<Unit> onBackClickSubject = new Subject<Unit>();
        /// <summary>
        /// Shown for a zero attack modifier, so an unmodified attack reads "100%" while non-zero
        /// values show only the signed offset, such as "-20%" or "+15%".
        /// </summary>
        private const int AttackMidline = 100;

        [SerializeField]
        private Text actionBarText;

        [SerializeField]
        private Text titleText;

        [SerializeField]
        private Text rankText;

        [SerializeField]
        private Text attributesTitleText;

        [SerializeField]
        private Text attackTitleText;

        [SerializeField]
        private Text attackValueText;

        [SerializeField]
        private Text attackDiffValueText;

        [SerializeField]
        private Text speedTitleText;

        [SerializeField]
        private Text speedValueText;

        [SerializeField]
        private Text speedDiffValueText;

        [SerializeField]
        private Text healthTitleText;

        [SerializeField]
        private Text healthValueText;

        [SerializeField]
        private Text healthDiffValueText;

        [SerializeField]
        private Text resourceTitleText;

        [SerializeField]
        private Text resourceValueText;

        [SerializeField]
        private Text resourceDiffValueText;

        [SerializeField]
        private Text defenceTitleText;

        [SerializeField]
        private Text defenceValueText;

        [SerializeField]
        private Text defenceDiffValueText;

        [SerializeField]
        private Text detailsTitleText;

        [SerializeField]
        private Text detailsValueText;

        /// <summary>
        /// Value colours follow the sign of the modifier: white for zero, red for negative, green
        /// for positive.
        /// </summary>
        private static readonly Color32 WhiteColor = Color.white;
        private static readonly Color32 RedColor = Color.red;
        private static readonly Color32 GreenColor = Color.green;

        public void Render(CreatureEntity creature, Protocol.Players.PlayerEntity player)
        {
            // Every visible label goes through the catalog's GetString, so the keys passed below
            // are looked up for the current language.
            var messages = Messages.UnsafeInstance();
            var catalog = messages.Catalog;

            this.actionBarText.text = catalog.GetString("Details");
            this.titleText.text = Models.Creatures.FetchNameByTypeId(creature.TypeId);

            // Attributes
            this.attributesTitleText.text = catalog.GetString("Attributes");

            // Root supplies the displayed attribute values; Spec.Diff, read further down, supplies
            // the signed changes shown beside them.
            var abilitySpec = creature.Spec.Root;
            this.attackTitleText.text = catalog.GetString("ATTACK");
            if (abilitySpec.Attack == 0)
            {
                this.attackValueText.text = AttackMidline + "%";
                this.attackValueText.color = WhiteColor;
            }
            else if (abilitySpec.Attack < 0)
            {
                // A negative integer already carries its minus sign, so no prefix is added: -20
                // shows as "-20%".
                this.attackValueText.text = abilitySpec.Attack + "%";
                this.attackValueText.color = RedColor;
            }
            else
            {
                this.attackValueText.text = "+" + abilitySpec.Attack + "%";
                this.attackValueText.color = GreenColor;
            }

            this.speedTitleText.text = catalog.GetString("SPEED");

            this.defenceTitleText.text = catalog.GetString("DEFENCE");
            this.defenceValueText.text = abilitySpec.Defence.ToString();
            // Zero defence shows "0%", not the 100% midline used for attack; the text set on the
            // previous line is always replaced by one of these branches.
            if (abilitySpec.Defence == 0)
            {
                this.defenceValueText.text = abilitySpec.Defence + "%";
                this.defenceValueText.color = WhiteColor;
            }
            else if (abilitySpec.Defence < 0)
            {
                this.defenceValueText.text = abilitySpec.Defence + "%";
                this.defenceValueText.color = RedColor;
            }
            else
            {
                this.defenceValueText.text = "+" + abilitySpec.Defence + "%";
                this.defenceValueText.color = GreenColor;
            }

            this.healthTitleText.text = catalog.GetString("HEALTH");
            // Health and mana are shown as plain numbers with no sign, colour or percent.
            this.healthValueText.text = abilitySpec.Health.ToString();

            this.resourceTitleText.text = catalog.GetString("MANA");
            this.resourceValueText.text = abilitySpec.Resource.ToString();

            // Change texts appear only above rank id 1; at rank 1 or below, the else branch hides
            // all five.
            if (player.CollectionRank.Current.RankId > 1)
            {
                if (creature.Spec.Diff.Attack > 0)
                {
                    this.attackDiffValueText.text = "+ " + creature.Spec.Diff.Attack + "%";
                }
                else if (creature.Spec.Diff.Attack < 0)
                {
                    // The sign is written separately with a space, so a change of -5 reads "- 5%"
                    // and +5 reads "+ 5%"; zero hides the text.
                    this.attackDiffValueText.text = "- " + Math.Abs(creature.Spec.Diff.Attack) + "%";
                }
                else
                {
                    GameObjects.NotActive(this.attackDiffValueText.gameObject);
                }

                // The speed change text is hidden in both branches of the rank check.
                GameObjects.NotActive(this.speedDiffValueText.gameObject);

                if (creature.Spec.Diff.Defence > 0)
                {
                    this.defenceDiffValueText.text = "+ " + creature.Spec.Diff.Defence + "%";
                }
                else if (creature.Spec.Diff.Defence < 0)
                {
                    this.defenceDiffValueText.text = "- " + Math.Abs(creature.Spec.Diff.Defence) + "%";
                }
                else
                {
                    GameObjects.NotActive(this.defenceDiffValueText.gameObject);
                }

                // Health and mana changes show only when positive and without a percent, e.g. "+
                // 40"; zero or negative hides them.
                if (creature.Spec.Diff.Health > 0)
                {
                    this.healthDiffValueText.text = "+ " + creature.Spec.Diff.Health;
                }
                else
                {
                    GameObjects.NotActive(this.healthDiffValueText.gameObject);
                }

                if (creature.Spec.Diff.Resource > 0)
                {
                    this.resourceDiffValueText.text = "+ " + creature.Spec.Diff.Resource;
                }
                else
                {
                    GameObjects.NotActive(this.resourceDiffValueText.gameObject);
                }
            }
            else
            {
                GameObjects.NotActive(
                    this.attackDiffValueText.gameObject,
                    this.speedDiffValueText.gameObject,
                    this.healthDiffValueText.gameObject,
                    this.resourceDiffValueText.gameObject,
                    this.defenceDiffValueText.gameObject
                );
            }


            // Details
            this.detailsTitleText.text = catalog.GetString("Biography");
        }

        /// <summary>
        /// Inner back button click handler
        /// </summary>
        public void OnInnerBackButtonClick()
        {
            // Emits to every current BackReceiver subscriber; nothing else in this class reacts to
            // the click.
            onBackClickSubject.OnNext(Unit.Default);
        }

        /// <summary>
        /// Subscriber to the back button click handler
        /// </summary>
        public IObservable<Unit> BackReceiver => onBackClickSubject;
    }
}
