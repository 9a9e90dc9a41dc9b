/*
 * Opens the chest of the player's own mission. Run shows MissionProgressPanel and, once the panel
 * finishes, applies the time check and hands over to the shared RunInteractionTemplate.
 * SendInteractionMessage repeats the same IsFinished check when the request is built, against the
 * clock at that moment. A finished mission sends only PutApplyRequest. An unfinished one first
 * pays to finish at once with PutClaimInstantRequest and then applies.
 */
using System;
using TelsaFen.MeldaVel.Client.Net.Http;
using TelsaFen.MeldaVel.Client.Scenes.MapBox.Views;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Purchases;
using UniRx;

namespace TelsaFen.MeldaVel.Client.ChestInteraction
{
    /// <summary>
    /// Opens the chest of the player's own mission: at once when its time is up, otherwise after
    /// speeding it up with gems.
    /// </summary>
    class FinishChestMissionStrategy : InteractionStrategy
    {
        public FinishChestMissionStrategy(PanelController panels, Func<IObservable<Protocol.Players.PlayerEntity>> refreshPlayer, Type currentSceneType)
            : base(panels, refreshPlayer, currentSceneType) { }

        public override void Run(ChestInteractionContext context)
        {
            Panels
                .Activate<MissionProgressPanel>()
                .DoOnFinish(panel =>
                {
                    // A finished mission opens without the speed-up price.
                    if (IsFinished(context))
                    {
                        // For example, a gem price of 30 with the claimer's Resource2 at 30 drops
                        // to 0, so HasEnoughGems holds even with no gems.
                        context.ReduceGemsPrice(context.Model.CurrentClaimer.Resource2);
                    }
                    RunInteractionTemplate(context, panel);
                })
                .Render(context);
        }

        protected override IObservable<PurchaseEntity> SendInteractionMessage(ChestInteractionContext context)
        {
            var uuid = context.Model.Uuid;
            if (IsFinished(context))
            {
                return Executor.Execute(new PutApplyRequest(uuid));
            }
            // PutApplyRequest is sent only after the claim-instant reply arrives. If the claim
            // fails, the apply is never sent.
            return Executor
                .Execute(new PutClaimInstantRequest(uuid))
                .ContinueWith(_ => Executor.Execute(new PutApplyRequest(uuid)));
        }

        private static bool IsFinished(ChestInteractionContext context)
        {
            // An end time equal to the current time already counts as finished.
            return context.Model.CurrentClaimer.EndsAt <= RichTime.UnixTime();
        }
    }
}
