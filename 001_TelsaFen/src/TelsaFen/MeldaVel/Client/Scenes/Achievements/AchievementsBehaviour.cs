/*
 * Drives the achievements screen: each time the object is enabled it initializes and then
 * refetches, and each time the root layer reports a collected reward it refetches again. Refresh
 * shows the progress view, fires the player request and the rewards request together, and hands
 * both results to the root layer in one Render call. A failure in either request goes to the error
 * placeholder instead.
 */
using System;
using JetBrains.Annotations;
using TelsaFen.MeldaVel.Client.Net.Http;
using TelsaFen.MeldaVel.Client.Net.Http.Requests.Rewards;
using TelsaFen.MeldaVel.Client.Scenes.Main;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol;
using TelsaFen.MeldaVel.Protocol.Players;
using TelsaFen.MeldaVel.Protocol.Rewards;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace TelsaFen.MeldaVel.Client.Scenes.Achievements
{
    public class AchievementsBehaviour : BaseBehaviour
    {
        [SerializeField]
        private RootLayerBehaviour rootLayer;
        [SerializeField]
        private GameObject gemsPrefab;

        [UsedImplicitly]
        private void OnEnable()
        {
            Initialize();
            Refresh();
        }

        [UsedImplicitly]
        private void Start()
        {
            // Subscribed in Start, which Unity runs once per object, so re-enabling the object
            // does not add a second subscriber. A positive value from a collect also switches the
            // gems object on before the refetch.
            rootLayer.RequireRefreshReceiver.Subscribe(resource2 =>
            {
                if (resource2 > 0)
                {
                    gemsPrefab.SetActive(true);
                }

                Refresh();
            });
        }

        public void Refresh()
        {
            rootLayer.RenderProgress(true);
            var playerReq = Execute<PlayerEntity>(new GetSelfRequest(), true);
            var rewardsReq = Execute<RewardsListEntity>(new GetSelfRewardsRequest(), true);
            // Zip emits only after both requests have produced a value, so Render never gets a
            // player without its rewards list. An error from either request goes to the error
            // callback.
            UniRx.Observable
                .Zip(playerReq, rewardsReq, (p, r) => new { p, r })
                .Subscribe(results => { rootLayer.Render(results.p, results.r); }, ex =>
                {
                    rootLayer.RenderError(HttpException.DefaultMessage(ex, Catalog));
                });
        }

        public void OnInnerBackClick()
        {
            HudStateController.LoadScene(typeof(MainBehaviour));
        }

        public void OnInnerResourcesClick()
        {
            AudioPlayer.Instance.PlayPreloaded("ButtonClickSoundPrefab");
            HudStateController.LoadScene(typeof(Purchases.PurchasesBehaviour));
        }
    }
}
