using System;
using System.Collections;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Meta;
using TelsaFen.MeldaVel.Protocol.Players;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace TelsaFen.MeldaVel.Client.Scenes.Main
{
    /// <summary>
    /// Renders a collection rank layer
    /// </summary>
    public class CollectionRankLvlUpLayerBehaviour : MonoBehaviour
    {
        /// <summary> Title text </summary>
        [SerializeField]
        private Text titleText;

        /// <summary> Rank value text </summary>
        [SerializeField]
        private Text rankText;

        /// <summary> Health text </summary>
        [SerializeField]
        private Text healthText;

        /// <summary> Health current value text </summary>
        [SerializeField]
        private Text healthCurrentText;

        /// <summary> Health bonus value text </summary>
        [SerializeField]
        private Text healthBonusText;

        /// <summary> Combo 2 times </summary>
        [SerializeField]
        private Text combo2xText;

        /// <summary> Combo 2 times current value </summary>
        [SerializeField]
        private Text combo2xCurrentText;

        /// <summary> Combo 2 times bonus value </summary>
        [SerializeField]
        private Text combo2xBonusText;

        /// <summary> Combo 3 times </summary>
        [SerializeField]
        private Text combo3xText;

        /// <summary> Combo 3 times current value </summary>
        [SerializeField]
        private Text combo3xCurrentText;

        /// <summary> Combo 3 times bonus value </summary>
        [SerializeField]
        private Text combo3xBonusText;

        /// <summary> Combo 4 times </summary>
        [SerializeField]
        private Text combo4xText;

        /// <summary> Combo 4 times current value </summary>
        [SerializeField]
        private Text combo4xCurrentText;

        /// <summary> Combo 4 times bonus value </summary>
        [SerializeField]
        private Text combo4xBonusText;

        /// <summary> Health start increasing delay in seconds </summary>
        [SerializeField]
        private int healthIncreaceDelay;

        /// <summary> Combo 2 times start increasing delay in seconds </summary>
        [SerializeField]
        private float combo2xIncreaceDelay;

        /// <summary> Combo 3 times start increasing delay in seconds </summary>
        [SerializeField]
        private float combo3xIncreaceDelay;

        /// <summary> Combo 4 times start increasing delay in seconds </summary>
        [SerializeField]
        private float combo4xIncreaceDelay;

        /// <summary> Value increase in seconds </summary>
        [SerializeField]
        private float valueIncreaceTime;

        /// <summary> Close action </summary>
        private ISubject<Unit> onCloseSubject = new ReplaySubject<Unit>();

        /// <summary>
        /// Only static labels are set here; numbers are filled by RenderPopup.
        /// </summary>
        void Start()
        {
            var messages = Messages.UnsafeInstance();
            var catalog = messages.Catalog;

            this.titleText.text = catalog.GetString("Rank Up!");
            this.healthText.text = catalog.GetString("Health");
            this.combo2xText.text = catalog.GetString("Damage");
            this.combo3xText.text = catalog.GetString("Damage");
            this.combo4xText.text = catalog.GetString("Damage");
        }

        /// <summary>
        /// Renders a collection rank level up popup with growing bonus
        /// </summary>
        /// <param name="entity"> Collection rank to used for a context</param>
        /// <param name="oldRank"> Old rank specification </param>
        /// <param name="newRank"> New rank specification </param>
        /// <returns>Observable of popup close actions</returns>
        public IObservable<Unit> RenderPopup(CollectionRankEntity entity, RankedCollectionEntity oldRank, RankedCollectionEntity newRank)
        {
            // get all values

            this.rankText.text = newRank.RankLayer.RankId.ToString();

            // values from current rank spec to be increased by the bonus
            var healthOriginal = oldRank.CharacterSpec.Health;
            var healthNew = newRank.CharacterSpec.Health;

            this.healthCurrentText.text = healthOriginal.ToString();
            this.healthBonusText.text = string.Empty;

            // Only the first combo effect is used; indexing throws if the list is empty.
            var effectOriginal = oldRank.ComboSpec.Effects[0].Value;
            var effectNew = newRank.ComboSpec.Effects[0].Value;

            // The same 2, 5 and 10 multipliers as the collection rank panel, so both panels show
            // matching damage figures.
            var combo2xOriginal = effectOriginal * 2.0f;
            var combo2xNew = effectNew * 2.0f;

            // Ceiling keeps the starting figure consistent with the animated values, which are
            // also rounded up; e.g. 6.25 shows as 7.
            this.combo2xCurrentText.text = Mathf.CeilToInt(combo2xOriginal).ToString();
            this.combo2xBonusText.text = string.Empty;

            var combo3xOriginal = effectOriginal * 5.0f;
            var combo3xNew = effectNew * 5.0f;

            this.combo3xCurrentText.text = Mathf.CeilToInt(combo3xOriginal).ToString();
            this.combo3xBonusText.text = string.Empty;

            var combo4xOriginal = effectOriginal * 10.0f;
            var combo4xNew = effectNew * 10.0f;

            this.combo4xCurrentText.text = Mathf.CeilToInt(combo4xOriginal).ToString();
            this.combo4xBonusText.text = string.Empty;

            // visual effects
            this.StartCoroutine(this.GrowingBonus(this.healthIncreaceDelay, healthOriginal, healthNew, this.valueIncreaceTime, this.healthCurrentText, this.healthBonusText));
            // Each row animates on its own coroutine, so the configured delays stagger the rows
            // while they share one duration.
            this.StartCoroutine(this.GrowingBonus(this.combo2xIncreaceDelay, combo2xOriginal, combo2xNew, this.valueIncreaceTime, this.combo2xCurrentText, this.combo2xBonusText));
            this.StartCoroutine(this.GrowingBonus(this.combo3xIncreaceDelay, combo3xOriginal, combo3xNew, this.valueIncreaceTime, this.combo3xCurrentText, this.combo3xBonusText));
            this.StartCoroutine(this.GrowingBonus(this.combo4xIncreaceDelay, combo4xOriginal, combo4xNew, this.valueIncreaceTime, this.combo4xCurrentText, this.combo4xBonusText));

            // fx
            AudioPlayer.Instance.PlayPreloaded("CollectionLvlUpSoundPrefab");

            // ReplaySubject replays close clicks, so a subscriber attaching after a click still
            // receives it; each popup gets its own subject.
            this.onCloseSubject = new ReplaySubject<Unit>();
            return this.onCloseSubject;
        }

        /// <summary>
        /// Increases the value over time with bonus text as the difference
        /// </summary>
        /// <param name="delay">Start delay</param>
        /// <param name="originalValue">Original value</param>
        /// <param name="newValue">New value</param>
        /// <param name="effectTime">Increasing time</param>
        /// <param name="valueText">Value text renderer</param>
        /// <param name="bonusText">Bonus text renderer</param>
        /// <returns></returns>
        private IEnumerator GrowingBonus(float delay, float originalValue, float newValue, float effectTime, Text valueText, Text bonusText)
        {
            // wait a bit
            yield return new WaitForSeconds(delay);

            // do the visual effect
            var startTime = Time.time;
            // The loop runs on scaled time, so with a time scale of zero the animation never ends.
            var endTime = Time.time + effectTime;

            while (Time.time < endTime)
            {
                // With an effect time of zero the loop is skipped and the final values are written
                // at once, avoiding a division by zero.
                var elapsedNormalized = (Time.time - startTime) / effectTime;
                var value = Mathf.Lerp(originalValue, newValue, elapsedNormalized);
                var bonus = value - originalValue;

                valueText.text = Mathf.CeilToInt(value).ToString();
                // The "+####" format shows a zero bonus as just "+", and a negative bonus also
                // carries a plus sign, since a single-section custom format prints the minus
                // before the literal.
                bonusText.text = Mathf.CeilToInt(bonus).ToString("+####");
                yield return null;
            }

            // stable
            valueText.text = Mathf.CeilToInt(newValue).ToString();
            // Final values are written after the loop because the last frame usually stops short
            // of reaching the new value.
            bonusText.text = Mathf.CeilToInt(newValue - originalValue).ToString("+####");
        }

        /// <summary>
        /// Handles a close button click
        /// </summary>
        public void OnInnerCloseClick()
        {
            this.onCloseSubject.OnNext(Unit.Default);
        }
    }
}
