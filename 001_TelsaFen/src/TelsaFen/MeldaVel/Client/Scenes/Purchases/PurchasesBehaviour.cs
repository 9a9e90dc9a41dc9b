/*
 * Runs the shop scene: it loads the player and the collection rank list, shows them in the root
 * layer, and switches to the reward layer when a purchase arrives. OnEnable initializes and
 * refreshes only after the purchase tutorial step or the whole tutorial is done. Start then wires
 * the root layer's purchase, refresh, retry and cancel streams and the reward layer's close
 * stream. A purchase loads a chest prefab for the box's rank and hands it to the reward layer.
 * Closing that layer restores the root layer and refreshes again. Subscriptions made in Refresh
 * and OnPurchaseReceive are kept and disposed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelsaFen.MeldaVel.Client.Models;
using TelsaFen.MeldaVel.Client.Net.Http;
using TelsaFen.MeldaVel.Client.Services.Analytics;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Meta;
using TelsaFen.MeldaVel.Protocol.Players;
using TelsaFen.MeldaVel.Protocol.Purchases;
using NGettext;
using UniRx;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.Purchases
{
    public class PurchasesBehaviour : BaseBehaviour
    {
        /// <summary>
        /// Part of the shop to open at.
        /// </summary>
        public enum Anchor { Gems }

        [SerializeField] private RootLayerBehaviour rootLayer;
        [SerializeField] private RewardLayerBehaviour rewardLayer;
        /// <summary>
        /// Holds the subscriptions from Refresh and OnPurchaseReceive so OnDestroy can dispose
        /// them.
        /// </summary>
        private readonly List<IDisposable> subscriptions = new List<IDisposable>();

        #region Unity lifecycle

        private void OnEnable()
        {
            Initialize();

            // Before the purchase tutorial step is done, enabling the scene makes no server calls
            // and the root layer is not rendered.
            if (Storage.TutorialStepCompleted(TutorialStep.PurchaseTutorial) || Storage.TutorialComplete)
            {
                Refresh();
            }
        }

        private void Start()
        {
            // Unity calls Start after the first OnEnable, so the first Refresh can start before
            // these streams are wired.
            rootLayer.PurchaseReceiver.Subscribe(OnPurchaseReceive);
            rootLayer.RefreshReceiver.Subscribe(unit => Refresh());
            rootLayer.RetryReceiver.Subscribe(unit => Refresh());
            rootLayer.CancelReceiver.Subscribe(unit => OnBackButtonClick());
            rewardLayer.CloseReceiver.Subscribe(OnRewardLayerCloseClick);
        }

        #endregion

        #region Data refreshing

        private void Refresh()
        {
            rootLayer.RenderProgress();

            var playerCall = Execute<PlayerEntity>(new GetSelfRequest(), true);
            var ranksCall = Execute<RankedCollectionListEntity>(new GetCollectionRanksRequest(), true);

            // Zip emits once both requests have produced a value, pairing the player with the rank
            // list so rendering waits for both.
            var subscription = Observable.Zip(
                    playerCall, ranksCall,
                    (p, r) => new { p, r })
                .Subscribe(result =>
                {
                    var player = result.p;
                    // First throws if no rank in the list has the player's current rank id.
                    var rank = result.r.CollectionRanks.First(rx => rx.RankLayer.RankId == player.CollectionRank.Current.RankId);

                    rootLayer.Render(player, rank);
                }, HandleException);

            subscriptions.Add(subscription);
        }

        #endregion

        #region UI events

        public void OnBackButtonClick()
        {
            AudioPlayer.Instance.PlayPreloaded("ButtonClickSoundPrefab");
            HudStateController.LoadScene(typeof(Main.MainBehaviour));
        }

        private void OnPurchaseReceive(PurchaseEntity purchase)
        {
            AudioPlayer.Instance.PlayPreloaded("PurchaseCompletePrefab");
            
            // The layer swap and chest creation wait until the prefab for the box's rank id has
            // been fetched.
            var subscription = Models.Meta.FetchChestPrefabForRankId(purchase.BoxRankId).Subscribe(r =>
            {
                GameObjects.NotActive(rootLayer.gameObject);
                GameObjects.Active(rewardLayer.gameObject);

                // The chest is created at the origin; the reward layer moves it under its own
                // holder.
                var chestObject = Instantiate(r, Vector3.zero, Quaternion.identity);
                rewardLayer.Render(purchase, chestObject);
            });

            subscriptions.Add(subscription);
        }

        private void OnRewardLayerCloseClick(Unit unit)
        {
            GameObjects.Active(rootLayer.gameObject);
            GameObjects.NotActive(rewardLayer.gameObject);
            // Fetches the player and ranks again after the reward has been shown.
            Refresh();
        }

        private void HandleException(Exception ex)
        {
            // Errors from either request end up here; the retry stream leads back to Refresh.
            var message = HttpException.DefaultMessage(ex, Catalog);
            rootLayer.RenderError(message);
        }

        #endregion

        #region Unity lifecycle

        private void OnDestroy()
        {
            foreach (var subscription in subscriptions)
            {
                // The null-conditional skips null entries in the list.
                subscription?.Dispose();
            }
            
            subscriptions.Clear();
        }

        #endregion
    }
}
