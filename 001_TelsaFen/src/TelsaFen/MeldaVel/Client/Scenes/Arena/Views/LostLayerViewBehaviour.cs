/*
 * Fills the arena defeat screen from a player and an encounter result: translated labels, the
 * player's name and league, points gained and lost, and league progress. It also moves a
 * background effect under the main camera, or destroys it when there is no main camera. The button
 * press is forwarded as a UniRx event that subscribers receive through OnActionClickReceiver.
 */
using TelsaFen.Models;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Encounters;
using TelsaFen.MeldaVel.Protocol.Players;
using System;
using UnityEngine;
using UnityEngine.UI;
using NGettext;
using TelsaFen.MeldaVel.Client.Models;
using UniRx;

namespace TelsaFen.MeldaVel.Client.Scenes.Arena.Views
{
    /// <summary>
    /// Отображение поражения на арене
    /// </summary>
    public class LostLayerViewBehaviour : MonoBehaviour
    {
        [SerializeField] private Text playerText;
        [SerializeField] private Text leagueText;
        [SerializeField] private Slider progressSlider;
        [SerializeField] private Text progressText;
        [SerializeField] private Text collectionPointsValueText;
        [SerializeField] private Text collectionPointsNoticeText;
        [SerializeField] private Text battleExpValueText;
        [SerializeField] private Text battleExpNoticeText;
        [SerializeField] private Text actionText;
        [SerializeField] private GameObject effectObject;

        private readonly ISubject<Unit> onActionClickSubject = new Subject<Unit>();

        public void Render(PlayerEntity player, EncounterEntity encounter)
        {
            ICatalog catalog = Messages.UnsafeInstance().Catalog;

            // An empty or null display name falls back to the translated "Unknown".
            string playerDisplayName
                = string.IsNullOrEmpty(player.DisplayName) ? catalog.GetString("Unknown") : player.DisplayName;

            actionText.text = catalog.GetString("Continue");
            playerText.text = playerDisplayName;
            leagueText.text = Leagues.FetchTitleById(player.EloRank.Current.LeagueId);

            // Math.Abs drops the sign, so the shown signs are fixed here and on the Elo line.
            // Collection points always read as a gain and Elo as a loss, e.g. an Elo diff of -12
            // shows "- 12".
            collectionPointsValueText.text = "+ " + Math.Abs(encounter.Result.CollectionPointsDiff);
            collectionPointsNoticeText.text = catalog.GetString("Collection Points");

            battleExpValueText.text = "- " + Math.Abs(encounter.Result.EloPointsDiff);
            battleExpNoticeText.text = catalog.GetString("Battle Experience");

            var main = UnityEngine.Camera.main;
            if (main != null)
            {
                Transform mainCameraTransform = main.transform;
                
                if (mainCameraTransform)
                {
                    // Zeroing the local position and rotation keeps the effect aligned with the
                    // camera's view.
                    effectObject.transform.SetParent(mainCameraTransform);
                    effectObject.transform.localPosition = Vector3.zero;
                    effectObject.transform.localEulerAngles = Vector3.zero;
                }
            }
            else
            {
                Destroy(effectObject);
            }

            // The progress text and slider are filled from the player's Elo rank.
            var levellingProgressCalculator = LevellingProgressCalculator.ForLeague(player.EloRank);

            levellingProgressCalculator.Display(progressText, progressSlider);
        }

        // отключить фоновый эффект
        public void DisableEffects()
        {
            effectObject.SetActive(false);
        }

        /// <summary>
        /// On button pressed
        /// </summary>
        public void OnInnerActionClick()
        {
            // A Subject passes the event at once to its current subscribers, so a click made
            // before anyone subscribes is lost.
            onActionClickSubject.OnNext(Unit.Default);
        }

        public IObservable<Unit> OnActionClickReceiver
        {
            get { return onActionClickSubject; }
        }
    }
}
