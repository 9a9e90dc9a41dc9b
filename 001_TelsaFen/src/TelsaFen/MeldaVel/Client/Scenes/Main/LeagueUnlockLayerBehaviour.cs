/*
 * Shows the overlay that appears when the player enters a ranked league. It fills in the titles
 * and the league art, previews up to four unlocked ability cards and shows progress toward the
 * next rank. It then returns a shared observable. OnInnerActionClickButton emits on that
 * observable, which tells subscribers that the player tapped to continue.
 */
using System;
using System.Linq;
using TelsaFen.Models;
using TelsaFen.MeldaVel.Client.Models;
using TelsaFen.MeldaVel.Client.Settings;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Players;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using TelsaFen.MeldaVel.Client.Scenes.Ranks.Views;
using TelsaFen.MeldaVel.Protocol.Meta;

namespace TelsaFen.MeldaVel.Client.Scenes.Main
{
    public class LeagueUnlockLayerBehaviour : MonoBehaviour
    {
        /// <summary>
        /// For this league, a missing ability list produces no placeholder cards at all.
        /// </summary>
        private const int EmptyLeagueId = 1;
        private const int MaxPreviewAbilities = 4;

        [SerializeField]
        private Image backgroudImage;
        
        [SerializeField]
        private Image leagueImage;

        [SerializeField]
        private Text titleText;
        
        [SerializeField]
        private Text leagueTitleText;

        [SerializeField]
        private Text cardsNoticeText;

        [SerializeField]
        private Slider progressSlider;
        
        [SerializeField]
        private Text progressText;

        [SerializeField]
        private GameObject cardsLayout;

        [SerializeField]
        private Button continueButton;
        
          [SerializeField]
        private Text continueText;
        
        /// <summary>
        /// A single subject serves every RenderPopup call and ActionReceiver, so subscribers from
        /// earlier calls still receive later taps.
        /// </summary>
        private readonly ISubject<Unit> onActionReceiver = new Subject<Unit>();

        public IObservable<Unit> RenderPopup(PlayerEntity player, RankedLeagueEntity entity)
        {
            var catalog = Messages.UnsafeInstance().Catalog;

            var currentLeagueId = entity.RankLayer.LeagueId;

            titleText.text = catalog.GetString("You have entered");
            leagueTitleText.text = Leagues.FetchTitleById(currentLeagueId);

            cardsNoticeText.text = catalog.GetString("Cards unlocked:");
            continueText.text = catalog.GetString("Tap to continue");

            // Both sprites are assigned when their observables emit, which may happen after
            // RenderPopup has returned.
            Leagues.FetchOverlayBgLeagueId(currentLeagueId).
                Subscribe((Sprite s) => backgroudImage.sprite = s);

            Leagues.FetchIconLeagueId(currentLeagueId).
                Subscribe((Sprite s) => leagueImage.sprite = s);

            RichTransform.ClearUnsafe(cardsLayout.transform);

            if (entity.AvailableAbilities != null && !RichEnumerable.IsNullOrEmpty(entity.AvailableAbilities.Abilities))
            {
                var abilities =  entity.AvailableAbilities.Abilities;
                // With six abilities, only the first four are shown; with three, all three are
                // used as they are.
                var previewAbilities = abilities.CountSafe() > MaxPreviewAbilities ? 
                    abilities.Take(MaxPreviewAbilities) : abilities;
                foreach (var ability in previewAbilities)
                {
                    var cardObject = CardViewBehaviour.NewInstance(ability, CardViewBehaviour.PrefabType.LeaguePreview);
                    // The world position is kept while reparenting, so scale is reset and z is
                    // zeroed afterwards to place the card flat in the layout.
                    cardObject.transform.SetParent(cardsLayout.transform, worldPositionStays: true);
                    cardObject.transform.localScale = Vector3.one;
                    float x = cardObject.transform.localPosition.x;
                    float y = cardObject.transform.localPosition.y;
                    cardObject.transform.localPosition = new Vector3(x, y, 0);
                }
            }
            else if(currentLeagueId != EmptyLeagueId)
            {
                // When there are no abilities, every league other than EmptyLeagueId shows four
                // empty preview cards.
                for (var i = 0; i < MaxPreviewAbilities; i++)
                {
                    var cardObject = CardViewBehaviour.NewInstance(entity: null, type: CardViewBehaviour.PrefabType.LeaguePreview);
                    cardObject.transform.SetParent(cardsLayout.transform, worldPositionStays: true);
                    cardObject.transform.localScale = Vector3.one;
                    float x = cardObject.transform.localPosition.x;
                    float y = cardObject.transform.localPosition.y;
                    cardObject.transform.localPosition = new Vector3(x, y, 0);
                }
            }
            AudioPlayer.Instance.PlayPreloaded("NewArenaSoundPrefab");
            // Progress is computed from the player's Elo rank, not from the league entity.
            LevellingProgressCalculator.ForLeague(player.EloRank).Display(progressText, progressSlider);
            // Returns the same subject as ActionReceiver; it emits once for each continue tap and
            // never completes.
            return onActionReceiver;
        }

        public IObservable<Unit> ActionReceiver { get { return onActionReceiver; } }

        public void OnInnerActionClickButton()
        {
            onActionReceiver.OnNext(Unit.Default);
        }
    }
}
