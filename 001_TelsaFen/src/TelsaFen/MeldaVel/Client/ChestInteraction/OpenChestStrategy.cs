/*
 * Opens a chest marker. Run shows the claim panel, and pressing claim runs the shared energy and
 * gems template. For tutorial markers, the server call buys the tutorial box for the marker's
 * step, copies the marker's rank onto the result and, when the call completes, advances the
 * locally stored tutorial progress. Any other marker sends an apply request with its Uuid.
 */
using System;
using TelsaFen.MeldaVel.Client.MiniGames.TreasureIslands;
using TelsaFen.MeldaVel.Client.Net.Http;
using TelsaFen.MeldaVel.Client.Scenes.Map;
using TelsaFen.MeldaVel.Client.Scenes.MapBox;
using TelsaFen.MeldaVel.Client.Scenes.MapBox.Views;
using TelsaFen.MeldaVel.Client.Sources.Models;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Purchases;
using UniRx;
using UnityEngine;
using Object = UnityEngine.Object;
using Settings = TelsaFen.MeldaVel.Client.Settings;

namespace TelsaFen.MeldaVel.Client.ChestInteraction
{
    class OpenChestStrategy : InteractionStrategy
    {
        public OpenChestStrategy(PanelController panels, Func<IObservable<Protocol.Players.PlayerEntity>> refreshPlayer, Type currentSceneType)
            : base(panels, refreshPlayer, currentSceneType) { }

        public override void Run(ChestInteractionContext context)
        {
            Panels
                .Activate<ClaimPanel>()
                .DoOnClaim(panel =>
                {
                    RunInteractionTemplate(context, panel);
                })
                .Render(context);
        }

        protected override IObservable<PurchaseEntity> SendInteractionMessage(ChestInteractionContext context)
        {
            if (context.Model is TutorialMarkerEntity tutorialEntity)
            {
                // CompleteTutorialStep runs only when this observable completes, not when it
                // errors.
                return Executor
                    .Execute(new PutPurchaseTutorialBoxRequest(tutorialEntity.StepId))
                    .ContinueWith(r =>
                    {
                        // BoxRewardBehaviour reads BoxRankId to choose the chest prefab, so the
                        // marker's rank is copied onto the purchase here.
                        r.BoxRankId = context.Model.RankId;
                        return Observable.Return(r);
                    })
                    .DoOnCompleted(CompleteTutorialStep);
            }
            return Executor.Execute(new PutApplyRequest(context.Model.Uuid));
        }

        /// <summary>
        /// The branches are tested in order and only the first match applies; each one completes
        /// the follow-up of a claim step that is done but not yet followed up. Example:
        /// OpenChestBox done and ClaimChestBox not done completes OpenBonusChest and ClaimChestBox.
        /// Nothing changes when the tutorial is already complete or no pair matches.
        /// </summary>
        private void CompleteTutorialStep()
        {
            var storage = Client.Settings.StorageImpl.Instance;
            if (storage.TutorialComplete)
            {
                return;
            }

            if (!storage.TutorialStepCompleted(TutorialState.ClaimChestBox) &&
                storage.TutorialStepCompleted(TutorialState.OpenChestBox))
            {
                storage.CompleteTutorialStep(TutorialState.OpenBonusChest);
                storage.CompleteTutorialStep(TutorialState.ClaimChestBox);
            }
            else if (!storage.TutorialStepCompleted(TutorialState.StartChestMission) &&
                storage.TutorialStepCompleted(TutorialState.ClaimChestForMissionMarker))
            {
                storage.CompleteTutorialStep(TutorialState.StartChestMission);
            }
            else if (!storage.TutorialStepCompleted(TutorialState.PutBox) &&
                storage.TutorialStepCompleted(TutorialState.ClaimChestForBox))
            {
                storage.CompleteTutorialStep(TutorialState.PutBox);
            }
            else if (!storage.TutorialStepCompleted(TutorialState.OpenPutBox) &&
                        storage.TutorialStepCompleted(TutorialState.ClaimChestForPutBox))
            {
                storage.CompleteTutorialStep(TutorialState.OpenPutBox);
            }
        }
    }
}
