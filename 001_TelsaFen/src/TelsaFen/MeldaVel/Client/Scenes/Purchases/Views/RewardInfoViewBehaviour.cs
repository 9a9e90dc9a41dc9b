/*
 * Shows the info panel for the reward on the current flip card. Start fills the fixed labels with
 * localized text once. Each Apply method first calls Hide, which turns off every label, the rank
 * layer, the name and the root. It then turns back on only what that reward needs and finally
 * shows the root through Render. Ability rewards also get their name, rank and rank-progress bar.
 */
namespace TelsaFen.MeldaVel.Client.Scenes.Purchases.Views
{
    using System;
    using TelsaFen.MeldaVel.Client.Models;
    using TelsaFen.MeldaVel.Client.Util;
    using TelsaFen.MeldaVel.Protocol.Abilities;
    using UniRx;
    using UnityEngine;
    using UnityEngine.UI;

    public class RewardInfoViewBehaviour : MonoBehaviour
    {
        [SerializeField] private GameObject root;
        [SerializeField] private Text nameText;
        [SerializeField] private Text r3Text;
        [SerializeField] private Text r2Text;
        [SerializeField] private Text r1Text;
        [SerializeField] private Text resource1Text;
        [SerializeField] private Text resource2Text;

        [SerializeField] private GameObject rankLayer;
        [SerializeField] private Slider rankSlider;
        [SerializeField] private Image rankSliderFillImage;
        [SerializeField] private Text rankSliderText;
        [SerializeField] private Text rankText;

        /// <summary>
        /// Runs once, before the first frame, so the labels are translated before any Apply call.
        /// </summary>
        private void Start()
        {
            var catalog = Messages.UnsafeInstance(null).Catalog;

            this.r1Text.text        = catalog.GetString("Common");
            this.r2Text.text        = catalog.GetString("Rare");
            this.r3Text.text        = catalog.GetString("Mystical");
            this.resource1Text.text = catalog.GetString("Gold");
            this.resource2Text.text = catalog.GetString("Gems");
        }

        /// <summary>
        /// Leaves the panel completely hidden, which is how each Apply call clears the previous
        /// reward's labels and rank layer.
        /// </summary>
        public void Hide()
        {
            GameObjects.NotActive(
                r1Text.gameObject,
                r2Text.gameObject,
                r3Text.gameObject,
                resource1Text.gameObject,
                resource2Text.gameObject);
            
            this.rankLayer.SetActive(false);
            this.nameText.gameObject.SetActive(false);
            this.root.SetActive(false);
        }

        public void ApplyResource1(int count)
        {
            this.Hide();
            this.resource1Text.gameObject.SetActive(true);
            this.Render();
        }

        public void ApplyResource2(int count)
        {
            this.Hide();
            this.resource2Text.gameObject.SetActive(true);
            this.Render();
        }

        /// <summary>
        /// The title falls back to "???" in the same way as in the flip card, so both views show
        /// the same name.
        /// </summary>
        public void ApplyAbility(AbilityEntity entity, int count)
        {
            var catalog = Messages.UnsafeInstance(null).Catalog;

            var title = string.IsNullOrEmpty(entity.Spec.Meta.Title)
                ? "???"
                : entity.Spec.Meta.Title;

            this.Hide();

            // Uses the same rarity mapping as the flip card: 1 is Common, 2 is Rare, and any other
            // value is Mystical.
            switch (entity.RarityId) {
                case 1:
                    this.r1Text.gameObject.SetActive(true);
                    break;
                case 2:
                    this.r2Text.gameObject.SetActive(true);
                    break;
                default:
                    this.r3Text.gameObject.SetActive(true);
                    break;
            }

            this.RenderRankProgress(entity);

            this.nameText.text = title;
            // The localized word is joined with the current rank number; for example, rank 3 gives
            // "Rank 3" in English.
            this.rankText.text = catalog.GetString("Rank") + " " + entity.CurrentRank.Rank;

            this.rankLayer.SetActive(true);
            this.nameText.gameObject.SetActive(true);

            this.Render();
        }

        private void Render()
        {
            this.root.SetActive(true);
        }

        /// <summary>
        /// Fills the rank bar from the entity's stack size. With no next rank the bar is full, the
        /// text is the plain count, and the fill sprite is left as it was. Otherwise the value is
        /// stackSize / nextStackSize; for example, 7 of 10 gives 0.7 and "7/10". Reaching or
        /// passing the next rank, as in 12 of 10, sets lockedMark to true, which selects the other
        /// bar sprite.
        /// </summary>
        private void RenderRankProgress(AbilityEntity entity)
        {
            var prevStackSize = entity.CurrentRank.StackSize;
            var stackSize     = entity.StackSize;

            if (null == entity.NextRank) {
                this.rankSlider.value = 1f;
                this.rankSliderText.text = stackSize.ToString();
            }
            else {
                var nextStackSize = entity.NextRank.StackSize;
                var lockedMark    = stackSize >= nextStackSize;

                this.rankSlider.value = (float) stackSize / (float) nextStackSize;
                this.rankSliderText.text = stackSize + "/" + nextStackSize;

                Abilities.LoadRankBarSprite(lockedMark)
                    .Subscribe(s => {
                        // A destroyed Unity object compares equal to null, so this check skips the
                        // assignment when the image is gone before the sprite arrives.
                        if (null != this.rankSliderFillImage) {
                            this.rankSliderFillImage.sprite = s;
                        }
                    });
            }
        }
    }
}
