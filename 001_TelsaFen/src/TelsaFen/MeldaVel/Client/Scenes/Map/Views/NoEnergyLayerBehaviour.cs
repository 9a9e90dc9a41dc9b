/*
 * Shows a panel telling the player how much energy a chest still needs and offering two ways to
 * get it: a refresh paid in Resource2 and an ad. Render computes the shortfall and fades in the
 * chest icon. It also fires two requests, whose replies fill in the refresh price and show or hide
 * the ad button. Clicks are reported through subjects rather than handled here: close emits a
 * unit, refresh emits the energy to buy or NotEnoughResource2, and ads emits the chest contents. A
 * callback set with DoOnBuyEnergy takes over the refresh click entirely.
 */
using System;
using System.Text;
using TelsaFen.MeldaVel.Client.ChestInteraction;
using TelsaFen.MeldaVel.Client.Models;
using TelsaFen.MeldaVel.Client.Net.Http;
using TelsaFen.MeldaVel.Client.Services.Analytics;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol;
using TelsaFen.MeldaVel.Protocol.Meta;
using TelsaFen.MeldaVel.Protocol.Players;
using UniRx;
using UnityEngine;
using UnityEngine.UI;



namespace TelsaFen.MeldaVel.Client.Scenes.Map.Views
{
    public class NoEnergyLayerBehaviour : ResourceInteractionPanel
    {
        /// <summary>
        /// Sent through RefreshReceiver instead of an energy amount when the refresh price is still
        /// 0 or more than the player holds.
        /// </summary>
        public const int NotEnoughResource2 = -1;

        private const float FadeInDuration = 1f;

        [SerializeField]
        private Text titleText;

        [SerializeField]
        private Text noticeText;

        [SerializeField]
        private Image rewardImage;

        [SerializeField]
        private Text descText;

        [SerializeField]
        private Button refreshButton;

        [SerializeField]
        private Text refreshButtonText;

        [SerializeField]
        private Text refreshAmountText;

        [SerializeField]
        private Button adsButton;

        [SerializeField]
        private Text adsButtonText;

        private PlayerEntity currentPlayer;

        private BoxDefEntity currentContents;

        /// <summary>
        /// Shortfall computed in Render. For example, EnergyDiff 10 with 4 current energy gives 6.
        /// </summary>
        private int currentRequiredEnergy;

        /// <summary>
        /// Refresh price in Resource2, taken from the reply to the refresh-energy request. It stays
        /// 0 until the first reply arrives.
        /// </summary>
        private int currentRefreshResource2;

        private Action<NoEnergyLayerBehaviour> onBuyEnergyAction;

        private readonly ISubject<Unit> onCloseReceiver = new Subject<Unit>();

        private readonly ISubject<int> onRefreshReceiver = new Subject<int>();

        private readonly ISubject<BoxDefEntity> onAdsReceiver = new Subject<BoxDefEntity>();

        public IObservable<Unit> CloseReceiver
        {
            get { return onCloseReceiver; }
        }

        public IObservable<int> RefreshReceiver
        {
            get { return onRefreshReceiver; }
        }

        public IObservable<BoxDefEntity> AdsReceiver
        {
            get { return onAdsReceiver; }
        }

        private void Start()
        {
            var catalog = Messages.UnsafeInstance().Catalog;

            titleText.text = catalog.GetString("Ooops!");
            noticeText.text = catalog.GetString("Not Enough Energy!");
            refreshButtonText.text = catalog.GetString("Refresh");
            // Set once here; OnInnerAdsClick later replaces it with a loading label.
            adsButtonText.text = catalog.GetString("Watch Ads\n For 5 Energy");
        }

        /// <summary>
        /// Returns this, so the call can be chained onto the panel.
        /// </summary>
        public NoEnergyLayerBehaviour DoOnBuyEnergy(Action<NoEnergyLayerBehaviour> onBuyEnergy)
        {
            onBuyEnergyAction = onBuyEnergy;
            return this;
        }

        /// <summary>
        /// Takes the player and the ranked box contents from the chest interaction context.
        /// </summary>
        public override void Render(ChestInteractionContext context)
        {
            Render(context.Player, context.Model.RankedContents.BoxContents);
        }

        public void Render(PlayerEntity player, BoxDefEntity contents)
        {
            currentPlayer = player;
            currentContents = contents;
            currentRequiredEnergy = contents.EnergyDiff - player.Energy.CurrentEnergy;
            // Alpha starts at 0, so the fetched icon fades in over FadeInDuration seconds.
            rewardImage.GetComponent<CanvasRenderer>().SetAlpha(0);

            var catalog = Messages.UnsafeInstance().Catalog;
            var builder = new StringBuilder(catalog.GetString("You need {0} more energy to open this rewards chest."));
            Client.Models.Boxes.FetchBoxIconForRank(contents.BoxRankId)
                    .Subscribe(s =>
                               {
                                   rewardImage.sprite = s;
                                   rewardImage.CrossFadeAlpha(1, FadeInDuration, true);
                               });

            // The shortfall fills the {0} slot of the localized message.
            descText.text = string.Format(builder.ToString(), currentRequiredEnergy);

            // The refresh button stays disabled and shows a price of 0 until the price request
            // replies. Errors from that request are ignored, which leaves the button disabled.
            refreshButton.enabled = false;
            refreshAmountText.text = "0";

            Executor.Execute<IntEntity>(new GetRefreshEnergyRequest(currentRequiredEnergy), true)
                    .Subscribe(r =>
                               {
                                   currentRefreshResource2 = r.Id;
                                   // White when the player's Resource2 covers the price, red when
                                   // it does not.
                                   refreshAmountText.color =
                                       player.Resource2 >=
                                       currentRefreshResource2
                                           ? Color.white
                                           : Color.red;
                                   refreshAmountText.text =
                                       currentRefreshResource2.ToString();
                                   refreshButton.enabled = true;
                               }
                              , ex =>
                                {
                                });

            Executor.Execute<BoolEntity>(new GetAdsRefreshEnergyRequest(), true)
                    .Subscribe(r =>
                               {
                                   // The ad button's visibility follows the reply's Enabled flag.
                                   // If the request fails, the button keeps its previous state.
                                   if (r.Enabled)
                                   {
                                       GameObjects.Active(adsButton.gameObject);
                                   }
                                   else
                                   {
                                       GameObjects.NotActive(adsButton.gameObject);
                                   }
                               }
                              , ex =>
                                {
                                });
        }

        public void SetActionButtonEnabled(bool isEnabled)
        {
            refreshButton.enabled = isEnabled;
        }

        public void OnInnerCloseClick()
        {
            onCloseReceiver.OnNext(Unit.Default);
        }

        public void OnInnerRefreshClick()
        {
            // A chest interaction that set DoOnBuyEnergy checks the price and buys by itself.
            if (null != onBuyEnergyAction)
            {
                onBuyEnergyAction(this);
                return;
            }

            // A price still at 0 is rejected like an unaffordable one, so a click made before the
            // price reply cannot go through.
            if (currentRefreshResource2 == 0 ||
                currentPlayer.Resource2 < currentRefreshResource2)
            {
                onRefreshReceiver.OnNext(NotEnoughResource2);
                return;
            }

            // Only a refresh that passes the check plays the sound, records the Resource2 expense
            // and emits the required energy.
            AudioPlayer.Instance.PlayPreloaded("RechargeClickSoundPrefab");

            AnalyticsWrapper.TrackResouce2ExpenseRefreshEnergy(currentRefreshResource2
                                                              , currentRequiredEnergy);

            onRefreshReceiver.OnNext((currentRequiredEnergy));
        }

        public void OnInnerAdsClick()
        {
            // The contents are emitted first. The button is then made non-interactable with a
            // loading label, which blocks repeated clicks.
            onAdsReceiver.OnNext(currentContents);
            var catalog = Messages.UnsafeInstance().Catalog;
            adsButtonText.text = catalog.GetString("Loading") + "...";
            adsButton.interactable = false;

        }
    }
}
