/*
 * Base class for chest interactions. Each subclass's Run opens its own panel, and that panel's
 * confirm callback calls RunInteractionTemplate. The template checks energy first, then gems.
 * Missing energy opens a panel that buys energy and reruns Run. Missing gems sends the player to
 * the gems shop, and the panel is refreshed on return. When both suffice, the subclass's server
 * call from SendInteractionMessage is subscribed, and its outcome is reported as OnInteracting
 * followed by either OnInteractionSuccess or OnInteractionFailure, each of which is followed by
 * OnInteractionFinished.
 */
using System;
using JetBrains.Annotations;
using TelsaFen.MeldaVel.Client.Net.Http;
using TelsaFen.MeldaVel.Client.Scenes.Map.Views;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Markers;
using TelsaFen.MeldaVel.Protocol.Players;
using TelsaFen.MeldaVel.Protocol.Purchases;
using UniRx;
using UnityEngine;
using Object = UnityEngine.Object;

namespace TelsaFen.MeldaVel.Client.ChestInteraction
{
    abstract class InteractionStrategy
    {
        protected readonly PanelController Panels;
        /// <summary>
        /// Fetches a fresh player; called after a shop visit or an energy purchase so the context
        /// sees updated balances.
        /// </summary>
        private readonly Func<IObservable<PlayerEntity>> refreshPlayer;

        /// <summary>
        /// Scene the gems shop returns to.
        /// </summary>
        private Type currentSceneType;

        protected InteractionStrategy(PanelController panels, Func<IObservable<PlayerEntity>> refreshPlayer, Type sceneType)
        {
            Panels = panels;
            this.refreshPlayer = refreshPlayer;
            this.currentSceneType = sceneType;
        }

        public event Action<MarkerEntity> OnInteracting;
        public event Action<MarkerEntity, PurchaseEntity> OnInteractionSuccess;
        public event Action<Exception, MarkerEntity> OnInteractionFailure;
        public event Action OnInteractionFinished;

        public abstract void Run(ChestInteractionContext context);
        /// <summary>
        /// Its result is created and subscribed once per confirmed interaction, in
        /// ProcessInteraction.
        /// </summary>
        protected abstract IObservable<PurchaseEntity> SendInteractionMessage(ChestInteractionContext context);
        /// <summary>
        /// Looked up again on every access.
        /// </summary>
        protected NGettext.ICatalog Catalog =>
            Messages.UnsafeInstance(null).Catalog;

        protected void RunInteractionTemplate(ChestInteractionContext context,
                                              ResourceInteractionPanel currentOpenedPanel)
        {
            // Energy is checked before gems, so a player short of both sees the energy dialog
            // first; its buy action then checks gems again.
            if (!context.HasEnoughEnergy)
            {
                ShowNotEnoughEnergyDialog(context);
                return;
            }

            if (!context.HasEnoughGems)
            {
                ShowGemsDialog(currentOpenedPanel, context);
                return;
            }
            ProcessInteraction(context, SendInteractionMessage(context), currentOpenedPanel);
        }

        private void ShowNotEnoughEnergyDialog(ChestInteractionContext context)
        {
            Panels
                .Activate<NoEnergyLayerBehaviour>()
                .DoOnBuyEnergy(panel =>
                {
                    // The energy purchase needs enough gems. Without them, the gems dialog opens
                    // instead and hides the no-energy panel passed to it.
                    if (!context.HasEnoughGems)
                    {
                        ShowGemsDialog(panel, context);
                        return;
                    }
                    PurchaceEnergyAndContinue(context);
                })
                .Render(context);
        }

        private void ShowGemsDialog(ResourceInteractionPanel panel, ChestInteractionContext context)
        {
            if (null != panel)
            {
                panel.gameObject.SetActive(false);
            }

            // Confirming opens the shop at the gems anchor. The empty cancel action leaves the
            // panel hidden and raises no interaction event.
            AlertLayerBehaviour.Present(
                Catalog.GetString("You’re out of Gems. Visit the Shop to get some more"),
                () =>
                {
                    HudStateController.LoadPurchaceSceneAndReturnTo(
                        currentSceneType,
                        Scenes.Purchases.PurchasesBehaviour.Anchor.Gems,
                        (_) =>
                        {
                            RefreshCurrentPanel(panel, context);
                        });
                },
                () => { },
                "ErrorSoundPrefab");
        }

        /// <summary>
        /// Re-shows the panel hidden by ShowGemsDialog and re-renders it with a freshly fetched
        /// player, so gems bought in the shop are reflected.
        /// </summary>
        private void RefreshCurrentPanel(ResourceInteractionPanel panel,
                                         ChestInteractionContext context)
        {
            panel.gameObject.SetActive(true);
            refreshPlayer().Subscribe(p =>
            {
                context.UpdatePlayer(p);
                panel.Render(context);
            });
        }

        /// <summary>
        /// Requests the missing energy amount. On success it plays a sound, refetches the player,
        /// updates the context, calls ReduceGemsPrice with the response Id and reruns Run so the
        /// panel reopens. A failed refetch shows an alert and reruns Run when it is dismissed. A
        /// failed purchase only raises the failure event, which also raises Finished.
        /// </summary>
        private void PurchaceEnergyAndContinue(ChestInteractionContext context)
        {
            Executor
                .Execute(new PutRefreshEnergyRequest(context.EnergyMissing))
                .Subscribe(r =>
                    {
                        AudioPlayer.Instance.PlayPreloaded("RechargeClickSoundPrefab");
                        refreshPlayer().Subscribe(
                            p =>
                            {
                                context.UpdatePlayer(p);
                                context.ReduceGemsPrice(r.Id);
                                Run(context);
                            },
                            ex =>
                            {
                                AlertLayerBehaviour.PresentSimple(HttpException.DefaultMessage(ex, Catalog), () =>
                                {
                                    Run(context);
                                }, "ErrorSoundPrefab");

                            });
                    },
                    ex =>
                    {
                        FireInteractionFailure(context.Model, ex);
                    }
                );
        }

        /// <summary>
        /// OnInteracting is raised before the server call is subscribed. On both success and error
        /// the open panel is hidden; an error additionally shows an alert, is logged and raises the
        /// failure event.
        /// </summary>
        private void ProcessInteraction(ChestInteractionContext context,
            IObservable<PurchaseEntity> serverCall, MonoBehaviour currentOpenPanel)
        {
            FireInteracting(context.Model);
            serverCall.Subscribe(result =>
                {
                    if (null != currentOpenPanel)
                    {
                        currentOpenPanel.gameObject.SetActive(false);
                    }
                    FireInteractionSucess(context.Model, result);
                },
                ex =>
                {
                    if (null != currentOpenPanel)
                    {
                        currentOpenPanel.gameObject.SetActive(false);
                    }
                    AlertLayerBehaviour.PresentSimple(HttpException.DefaultMessage(ex, Catalog), null, "ErrorSoundPrefab");
                    Debug.LogException(ex);
                    FireInteractionFailure(context.Model, ex);
                });
        }

        protected void FireInteracting(MarkerEntity r)
        {
            OnInteracting?.Invoke(r);
        }

        /// <summary>
        /// The reward can be null; StartChestMissionStrategy completes with a null purchase.
        /// </summary>
        protected void FireInteractionSucess(MarkerEntity result, [CanBeNull] PurchaseEntity reward)
        {
            OnInteractionSuccess?.Invoke(result, reward);
            FireInteractionFinished();
        }

        protected void FireInteractionFailure(MarkerEntity chest, Exception ex)
        {
            OnInteractionFailure?.Invoke(ex, chest);
            FireInteractionFinished();
        }

        /// <summary>
        /// Raised after every success or failure. The base flow does not raise it when the
        /// interaction stops at an energy or gems dialog.
        /// </summary>
        protected void FireInteractionFinished() {
            OnInteractionFinished?.Invoke();
        }
    }
}
