using UnityEngine;
using UnityEngine.UI;
using UniRx;
using TelsaFen.Models;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Players;
using System;
using System.Linq;
using TelsaFen.MeldaVel.Protocol.Meta;

namespace TelsaFen.MeldaVel.Client.Scenes.Main
{
    /// <summary>
    /// Renders a collection rank layer
    /// </summary>
    public class CollectionRankLayerBehaviour : MonoBehaviour
    {
        /// <summary> Title text </summary>
        [SerializeField]
        private Text titleText;

        /// <summary> Rank value text </summary>
        [SerializeField]
        private Text rankText;

        /// <summary> Rank progress slider </summary>
        [SerializeField]
        private Slider rankSlider;

        /// <summary> Rank text renderer </summary>
        [SerializeField]
        private Text rankSliderText;

        /// <summary> Section title text </summary>
        [SerializeField]
        private Text sectionTitleText;

        /// <summary> Section current text </summary>
        [SerializeField]
        private Text sectionCurrentText;

        /// <summary> Section next text </summary>
        [SerializeField]
        private Text sectionNextText;

        /// <summary> Health text </summary>
        [SerializeField]
        private Text healthText;

        /// <summary> Health current value text </summary>
        [SerializeField]
        private Text healthCurrentText;

        /// <summary> Health next value text </summary>
        [SerializeField]
        private Text healthNextText;

        /// <summary> Combo 2 times </summary>
        [SerializeField]
        private Text combo2xText;

        /// <summary> Combo 2 times current value </summary>
        [SerializeField]
        private Text combo2xCurrentText;

        /// <summary> Combo 2 times next value </summary>
        [SerializeField]
        private Text combo2xNextText;

        /// <summary> Combo 3 times </summary>
        [SerializeField]
        private Text combo3xText;

        /// <summary> Combo 3 times current value </summary>
        [SerializeField]
        private Text combo3xCurrentText;

        /// <summary> Combo 3 times next value </summary>
        [SerializeField]
        private Text combo3xNextText;

        /// <summary> Combo 4 times </summary>
        [SerializeField]
        private Text combo4xText;

        /// <summary> Combo 4 times current value </summary>
        [SerializeField]
        private Text combo4xCurrentText;

        /// <summary> Combo 4 times next value </summary>
        [SerializeField]
        private Text combo4xNextText;

        /// <summary> Description text </summary>
        [SerializeField]
        private Text descRichText;

        /// <summary> Combo description text </summary>
        [SerializeField]
        private Text descComboRichText;

        /// <summary> Close button </summary>
        [SerializeField]
        private Button closeButton;

        /// <summary> Close action </summary>
        private readonly ISubject<Unit> onCloseSubject = new Subject<Unit>();

        /// <summary>
        /// Localized labels are set once here; Render only fills in values.
        /// </summary>
        void Start()
        {
            var messages = Messages.UnsafeInstance();
            var catalog = messages.Catalog;

            this.titleText.text = catalog.GetString("Collection Rank");
            this.sectionTitleText.text = catalog.GetString("Rank Bonus");
            this.sectionCurrentText.text = catalog.GetString("Current");
            this.sectionNextText.text = catalog.GetString("Next");
            this.healthText.text = catalog.GetString("Health");
            this.combo2xText.text = catalog.GetString("Damage");
            this.combo3xText.text = catalog.GetString("Damage");
            this.combo4xText.text = catalog.GetString("Damage");

            this.closeButton.SetText(catalog.GetString("Close"));

            this.descRichText.text = catalog.GetString("Each new rank grants you <color=#A2D9FF>more cards contained in chests</color>. Also <color=#FFE44E>more gold</color> for the <color=#A2D9FF>same price</color>!");
            this.descComboRichText.text = catalog.GetString("Swiping identical abilities unleashes a special attack. Сosts <color=#A2D9FF>one mana</color>. Damage depends on <color=#FFE44E>quantity of used</color> abilities and your <color=#FFE44E>collection</color> rank.");
        }

        /// <summary>
        /// Renders a collection rank
        /// </summary>
        /// <param name="entity"> Collection rank to be rendered</param>
        public void Render(CollectionRankEntity entity, RankedCollectionEntity current, RankedCollectionEntity nextOrNull)
        {
            // The rank number comes from the entity, while the bonuses come from the separate
            // current and next specs passed in.
            this.rankText.text = entity.Current.RankId.ToString();

            var healthCurrent = current.CharacterSpec.Health;
            // With no next rank the next value counts as 0, so the clamp below shows "+0" rather
            // than a negative gain.
            var healthNext = nextOrNull == null ? 0 : nextOrNull.CharacterSpec.Health;
            var healthDiff = System.Math.Max(healthNext - healthCurrent, 0);

            this.healthCurrentText.text = healthCurrent.ToString();
            this.healthNextText.text = "+" + healthDiff;

            // Only the first combo effect is used; First throws if the effect list is empty.
            var effectCurrent = current.ComboSpec.Effects.Select(e => e.Value).First();
            var effectNext = nextOrNull == null ? 0 : nextOrNull.ComboSpec.Effects.Select(e => e.Value).First();
            var effectDiff = System.Math.Max(effectNext - effectCurrent, 0);

            // The three damage rows scale the same base effect by 2, 5 and 10; e.g. an effect of
            // 1.25 shows 2.5, 6.3 and 12.5 under the "0.#" format.
            this.combo2xCurrentText.text = (2 * effectCurrent).ToString("0.#");
            this.combo2xNextText.text    = "+" + (2 * effectDiff).ToString("0.#");

            this.combo3xCurrentText.text = (5 * effectCurrent).ToString("0.#");
            this.combo3xNextText.text    = "+" + (5 * effectDiff).ToString("0.#");

            this.combo4xCurrentText.text = (10 * effectCurrent).ToString("0.#");
            this.combo4xNextText.text    = "+" + (10 * effectDiff).ToString("0.#");

            // progress
            var progressCalculator = LevellingProgressCalculator.ForCollection(entity);
            // Slider value and its label are both filled by the calculator built from the rank
            // entity.
            progressCalculator.Display(this.rankSliderText, this.rankSlider);
        }

        /// <summary>
        /// Handles a close button click
        /// </summary>
        public void OnInnerCloseClick()
        {
            // Subject keeps no history, so only subscribers already attached when Close is clicked
            // get notified.
            this.onCloseSubject.OnNext(Unit.Default);
        }

        /// <summary>
        ///  close action 
        /// </summary>
        public IObservable<Unit> CloseReceiver => this.onCloseSubject;
    }
}
