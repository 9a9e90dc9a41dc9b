/*
 * Starts a chest mission. Run shows the mission start panel, and its send action runs the shared
 * energy and gems template. The server call claims the marker using the creature id last stored in
 * settings. It then replaces the context's model with the first marker in the response and yields
 * a null purchase, so success listeners receive no reward.
 */
using System;
using TelsaFen.MeldaVel.Client.MiniGames.TreasureIslands;
using TelsaFen.MeldaVel.Client.Net.Http;
using TelsaFen.MeldaVel.Client.Scenes.Map;
using TelsaFen.MeldaVel.Client.Scenes.MapBox.Views;
using TelsaFen.MeldaVel.Client.Sources.Models;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Markers;
using TelsaFen.MeldaVel.Protocol.Purchases;
using UniRx;
using UnityEngine;
using Settings = TelsaFen.MeldaVel.Client.Settings;

namespace TelsaFen.MeldaVel.Client.ChestInteraction
{
    class StartChestMissionStrategy : InteractionStrategy
    {
        public StartChestMissionStrategy(PanelController panels, Func<IObservable<Protocol.Players.PlayerEntity>> refreshPlayer, Type currentSceneType)
            : base(panels, refreshPlayer, currentSceneType) { }

        public override void Run(ChestInteractionContext context)
        {
            Panels
                .Activate<MissionStartPanel>()
                .DoOnSend(panel =>
                {
                    RunInteractionTemplate(context, panel);
                })
                .Render(context);
        }
        protected override IObservable<PurchaseEntity> SendInteractionMessage(ChestInteractionContext context)
        {
            var currentlySelectedCreature = Settings.StorageImpl.Instance.LastSelectedCreatureId;

            return Executor
                .Execute(new PutClaimMarkerRequest(context.Model.Uuid, currentlySelectedCreature),true)
                .Select(updatedModel =>
                {
                    // The first marker in the response is taken as the updated form of this
                    // marker.
                    context.UpdateModel(updatedModel.Markers[0]);
                    return (PurchaseEntity) null;
                });
        }
    }
}
