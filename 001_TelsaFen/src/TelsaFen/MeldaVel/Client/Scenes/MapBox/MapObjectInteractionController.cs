/*
 * Routes taps on map markers to the matching interaction flow. For a chest marker, Interact works
 * out claim state, detector range and the energy and gem costs, and may first ask the server to
 * price an energy top-up. It then hands a ChestInteractionContext to one of four strategies picked
 * by SelectChestDialog. The constructor wires each strategy's events to marker updates, local
 * energy deduction, reward scenes, creature switching and a profile refresh, so all follow-up work
 * runs through those events. Player markers go to MapPvPStrategy, which shows the player panel and
 * then queues a private battle or composes a private message.
 */
using System;
using System.Linq;
using TelsaFen.MeldaVel.Client.ChestInteraction;
using TelsaFen.MeldaVel.Client.Net.Http;
using TelsaFen.MeldaVel.Client.Native;
using TelsaFen.MeldaVel.Client.Scenes.Inbox;
using TelsaFen.MeldaVel.Client.Scenes.Loading;
using TelsaFen.MeldaVel.Client.Scenes.Main;
using TelsaFen.MeldaVel.Client.Settings;
using TelsaFen.MeldaVel.Client.Sources.Scenes.Main;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol;
using TelsaFen.MeldaVel.Protocol.Markers;
using TelsaFen.MeldaVel.Protocol.Meta;
using TelsaFen.MeldaVel.Protocol.Purchases;
using TelsaFen.MeldaVel.Protocol.Queue;
using TelsaFen.MeldaVel.Protocol.Players;
using UnityEngine;
using UniRx;
using Object = UnityEngine.Object;

namespace TelsaFen.MeldaVel.Client.Scenes.MapBox
{
    internal class MapObjectInteractionController
    {
        private readonly Detector detector;
        private readonly PanelController panels;
        private readonly EnergyController energyController;
        private readonly IStorage storage;
        private readonly OpenChestStrategy openChestStrategy;
        private readonly StartChestMissionStrategy startChestMissionStrategy;
        private readonly FinishChestMissionStrategy finishChestMissionStrategy;
        private readonly AssaultEnemyMissionStrategy assaultEnemyMissionStrategy;
        private readonly MapPvPStrategy mapPvPStrategy;

        /// <summary>
        /// selfGetter is passed only to MapPvPStrategy, and selfRefresher is shared by the four
        /// chest strategies and the OnInteractionFinished handlers. MapPvPStrategy gets
        /// StorageImpl.Instance rather than the storage argument.
        /// </summary>
        public MapObjectInteractionController(Detector detector, PanelController panels, EnergyController energyController, MapMarkersController mapMarkersController,
            IStorage storage, Func<PlayerEntity> selfGetter, Func<IObservable<PlayerEntity>> selfRefresher)
        {
            this.detector = detector;
            this.panels = panels;
            this.energyController = energyController;
            this.storage = storage;

            //aggregate lose references due to weakness
            mapPvPStrategy = new MapPvPStrategy(panels, StorageImpl.Instance, selfGetter);
            openChestStrategy = new OpenChestStrategy(panels, selfRefresher, typeof(MapBoxBehaviour));
            startChestMissionStrategy = new StartChestMissionStrategy(panels, selfRefresher, typeof(MapBoxBehaviour));
            finishChestMissionStrategy = new FinishChestMissionStrategy(panels, selfRefresher, typeof(MapBoxBehaviour));
            assaultEnemyMissionStrategy = new AssaultEnemyMissionStrategy(panels, selfRefresher, typeof(MapBoxBehaviour));

            // Handlers on one event run in the order they are added, so a successful open removes
            // the marker before the AR reward flow starts.
            openChestStrategy.OnInteracting += DecreaceEnergyLocally;
            openChestStrategy.OnInteractionSuccess += mapMarkersController.RemoveMapMarker;
            openChestStrategy.OnInteractionSuccess += ShowAugmentedRealityReward;
            openChestStrategy.OnInteractionFailure += RollbackInteraction;
            // The refresh observable is started with FireAndForget, so nothing here waits on or
            // reacts to the refreshed profile.
            openChestStrategy.OnInteractionFinished += () => { selfRefresher().FireAndForget(); };

            startChestMissionStrategy.OnInteracting += DecreaceEnergyLocally;
            // Starting a mission keeps the marker, updating it in place, and then switches the
            // stored creature to one that holds no claim.
            startChestMissionStrategy.OnInteractionSuccess += mapMarkersController.UpdateMapMarker;
            startChestMissionStrategy.OnInteractionSuccess += SwitchCurrentCreature;
            startChestMissionStrategy.OnInteractionFailure += RollbackInteraction;
            startChestMissionStrategy.OnInteractionFinished += () => { selfRefresher().FireAndForget(); };

            // A take-over costs gems, not energy, so this strategy has no OnInteracting handler.
            assaultEnemyMissionStrategy.OnInteractionSuccess += mapMarkersController.UpdateMapMarker;
            assaultEnemyMissionStrategy.OnInteractionSuccess += SwitchCurrentCreature;
            assaultEnemyMissionStrategy.OnInteractionFailure += RollbackInteraction;
            assaultEnemyMissionStrategy.OnInteractionFinished += () => { selfRefresher().FireAndForget(); };

            // Finishing one's own mission removes the marker and shows the plain box reward scene,
            // with no local energy change.
            finishChestMissionStrategy.OnInteractionSuccess += mapMarkersController.RemoveMapMarker;
            finishChestMissionStrategy.OnInteractionSuccess += ShowSimpleReward;
            finishChestMissionStrategy.OnInteractionFailure += RollbackInteraction;
            finishChestMissionStrategy.OnInteractionFinished += () => { selfRefresher().FireAndForget(); };
        }

        private void ShowSimpleReward(MarkerEntity chest, PurchaseEntity reward)
        {
            HudStateController.LoadBoxRewardScene(reward, typeof(MapBoxBehaviour));
        }

        /// <summary>
        /// The camera permission panel is shown only until storage records it as shown; after that
        /// the AR reward scene is requested directly. On first use, the scene load waits for the
        /// player's answer in the panel, and the answer is saved and the panel hidden before
        /// loading.
        /// </summary>
        private void ShowAugmentedRealityReward(MarkerEntity chest, PurchaseEntity reward)
        {
            if (!storage.IsPermissionsLayerShowed(PermissionsLayerBehaviour.PermissionType.CAMERA))
            {
                var permissionsLayerBehaviour = panels.Activate<PermissionsLayerBehaviour>();
                permissionsLayerBehaviour.Render(PermissionsLayerBehaviour.PermissionType.CAMERA);
                permissionsLayerBehaviour.OnResultsSubject.Subscribe(permissionResult =>
                {
                    SavePermissionResponse(permissionResult);
                    GameObjects.NotActive(permissionsLayerBehaviour.gameObject);
                    HudStateController.LoadAugmentedTreasureSceneIfAllowed(reward, typeof(MapBoxBehaviour));
                });
            }
            else
            {
                HudStateController.LoadAugmentedTreasureSceneIfAllowed(reward, typeof(MapBoxBehaviour));
            }
        }

        /// <summary>
        /// Every path marks the camera panel as shown, so it is not offered again.
        /// IsDenyCameraUsage ends false only when the player accepts in the panel and the Android
        /// request takes its first callback; declining in the panel, or the second callback, sets
        /// it true.
        /// </summary>
        private void SavePermissionResponse(PermissionsLayerBehaviour.PermissionResult result)
        {
            if (result.Granted)
            {
                AndroidPermissions.Request(AndroidPermissions.Permissions.CAMERA, () =>
                {
                    storage.SetPermissionsLayerShowed(PermissionsLayerBehaviour.PermissionType.CAMERA, true);
                    storage.IsDenyCameraUsage = false;
                },
                    () =>
                    {
                        storage.SetPermissionsLayerShowed(PermissionsLayerBehaviour.PermissionType.CAMERA, true);
                        storage.IsDenyCameraUsage = true;
                    });
            }
            else
            {
                storage.SetPermissionsLayerShowed(PermissionsLayerBehaviour.PermissionType.CAMERA, true);
                storage.IsDenyCameraUsage = true;
            }
        }

        /// <summary>
        /// Fetches the player's creatures from the server and stores the first one with no
        /// CurrentClaim as the last selected creature, which MapPvPStrategy later reads when
        /// queueing a battle. If every creature holds a claim, the stored selection is left as it
        /// was.
        /// </summary>
        private void SwitchCurrentCreature(MarkerEntity chest, PurchaseEntity reward)
        {
            Executor.Execute(new GetSelfCreaturesRequest(), true)
                .Subscribe(r =>
                {
                    var newActiveCreature = r.Creatures.FirstOrDefault(c => c.CurrentClaim == null);

                    if (newActiveCreature == null)
                    {
                        return;
                    }

                    StorageImpl.Instance.LastSelectedCreatureId = newActiveCreature.Id;
                    StorageImpl.Instance.LastSelectedCreatureTypeId = newActiveCreature.TypeId;
                });
        }

        /// <summary>
        /// Unclaimed chests cost the box's EnergyDiff in energy and no gems; claimed ones cost no
        /// energy and CurrentClaimer.Resource2 in gems. For example, EnergyDiff 10 with 4 current
        /// energy gives energyDiffNeeded 6, so the server is first asked to price a 6-energy
        /// top-up.
        /// </summary>
        public void Interact(Func<PlayerEntity> getPlayer, MapMarkerView markerView, MarkerEntity chest)
        {
            bool isUnclaimedChest = (chest.CurrentClaimer == null);
            // The short-circuit keeps CurrentClaimer from being read when it is null.
            bool isMyMissionInProgress = !isUnclaimedChest && chest.CurrentClaimer.PlayerId == getPlayer().PlayerId;
            bool isInRange = detector.IsInRange(markerView.MarkerCollider);
            BoxDefEntity box = chest.RankedContents.BoxContents;
            int evergyCost = isUnclaimedChest ? box.EnergyDiff : 0;
            int energyDiffNeeded = evergyCost - getPlayer().Energy.CurrentEnergy;
            int gemCost = isUnclaimedChest ? 0 : chest.CurrentClaimer.Resource2;
            // For a claimed chest the energy cost is 0, so a top-up is requested only if current
            // energy is below zero.
            bool needTopUpEnergy = energyDiffNeeded > 0;

            if (needTopUpEnergy)
            {
                // On an error the exception is logged and no strategy runs.
                Executor.Execute(new GetRefreshEnergyRequest(energyDiffNeeded), true)
                    .Subscribe(r =>
                    {
                        // The response's Id is taken as the gem price of the top-up and added to
                        // the gem cost, while the energy cost passed on stays the full box cost.
                        // getPlayer is called again here, so the context holds the player as it is
                        // when the response arrives.
                        int additionEnergyGemCost = r.Id;
                        InteractionStrategy interactionStrategy = SelectChestDialog(isUnclaimedChest, isInRange, isMyMissionInProgress);
                        interactionStrategy.Run(new ChestInteractionContext(getPlayer(), chest, evergyCost, gemCost + additionEnergyGemCost));
                    }, Debug.LogException);
            }
            else
            {
                InteractionStrategy interactionStrategy = SelectChestDialog(isUnclaimedChest, isInRange, isMyMissionInProgress);
                interactionStrategy.Run(new ChestInteractionContext(getPlayer(), chest, evergyCost, gemCost));
            }

        }

        /// <summary>
        /// Player markers skip range and cost checks; the opponent goes straight to the PvP panel
        /// flow.
        /// </summary>
        public void Interact(Func<PlayerEntity> getPlayer, MapPlayerView enemyView, PlayerMarkerEntity enemy)
        {
            mapPvPStrategy.Invoke(enemy);
        }

        /// <summary>
        /// Called from OnInteracting of the open and start strategies to lower the energy shown
        /// through energyController by the box's EnergyDiff.
        /// </summary>
        private void DecreaceEnergyLocally(MarkerEntity model)
        {
            energyController.DecreaceEnergyInstantly(model.RankedContents.BoxContents.EnergyDiff);
        }


        /// <summary>
        /// Four outcomes: unclaimed and in detector range opens the chest at once; unclaimed and
        /// out of range starts a chest mission; claimed by this player finishes that mission;
        /// claimed by anyone else starts an assault.
        /// </summary>
        private InteractionStrategy SelectChestDialog(bool isUnclaimedChest, bool isInRange, bool isMyMissionInProgress)
        {
            if (isUnclaimedChest)
            {
                if (isInRange)
                {
                    return openChestStrategy;
                }
                else
                {
                    return startChestMissionStrategy;
                }
            }
            else
            {
                if (isMyMissionInProgress)
                {
                    return finishChestMissionStrategy;
                }
                else
                {
                    return assaultEnemyMissionStrategy;
                }
            }
        }

        /// <summary>
        /// Logs the exception to the Unity console.
        /// </summary>
        private void RollbackInteraction(Exception exception, MarkerEntity originalModel)
        {
            Debug.LogException(exception);
        }
    }

    /// <summary>
    /// Remembers the last tapped opponent for the battle button and keeps the message popup's
    /// handlers in popupSubscriptions. That set is cleared on every compose, so handlers from
    /// earlier popups do not fire again.
    /// </summary>
    internal class MapPvPStrategy
    {
        private readonly PanelController panels;
        private readonly IStorage storage;
        private readonly Func<PlayerEntity> selfGetter;

        /// <summary>
        /// Set by Invoke and read by OnPlayerMarkerBattleClick; it stays null until the first
        /// Invoke.
        /// </summary>
        private PlayerMarkerEntity currentOpponent;
        private readonly CompositeDisposable markerSubscriptions = new CompositeDisposable();
        private readonly CompositeDisposable popupSubscriptions = new CompositeDisposable();

        public MapPvPStrategy(PanelController panels, IStorage storage, Func<PlayerEntity> selfGetter)
        {
            this.panels = panels;
            this.storage = storage;
            this.selfGetter = selfGetter;
        }

        public void Invoke(PlayerMarkerEntity opponent)
        {
            currentOpponent = opponent;
            var playerMarker = panels.Activate<PlayerMarkerBehaviour>();
            playerMarker.Render(opponent, 0);
            // Subscriptions from the previous Invoke are disposed before the new ones are added.
            markerSubscriptions.Clear();
            playerMarker.MessageReceiver.Subscribe(OnPlayerMarkerMessageClick).AddTo(markerSubscriptions);
            playerMarker.BattleReceiver.Subscribe(OnPlayerMarkerBattleClick).AddTo(markerSubscriptions);
            playerMarker.CancelReceiver.Subscribe(OnPlayerMarkerCancelClick).AddTo(markerSubscriptions);
        }

        /// <summary>
        /// Hides the panel and hands the battle request to the loading scene through ArgsBehaviour:
        /// a private-battle EnqueueEntity built from the last selected creature and the current
        /// opponent, plus flag entries. The panel's AR choice is saved to storage before the scene
        /// changes.
        /// </summary>
        public void OnPlayerMarkerBattleClick(PlayerMarkerBehaviour playerMarkerLayer)
        {
            AudioPlayer.Instance.PlayPreloaded("ButtonClickSoundPrefab");
            GameObjects.NotActive(playerMarkerLayer.gameObject);
            storage.ArBattleOn = playerMarkerLayer.IsAr;

            var queueEntity = new EnqueueEntity
            {
                CreatureId = storage.LastSelectedCreatureId,
                Type = QueueType.PrivateBattle,
                VillainPlayerId = currentOpponent.PlayerId
            };

            // Both dictionaries are replaced outright, so any arguments ArgsBehaviour held before
            // are dropped.
            ArgsBehaviour.Instance.BoolArgs = new System.Collections.Generic.Dictionary<string, bool>()
            {
                {"__mf_queue_mode_key", true},
                {"__mf_private_queue_key", true},
            };

            ArgsBehaviour.Instance.ObjectArgs = new System.Collections.Generic.Dictionary<string, object>()
            {
                {"__mf_queue_mode_key", queueEntity},
            };

            // The second argument lets Unity apply expensive quality changes, such as
            // anti-aliasing, at once.
            QualitySettings.SetQualityLevel(0, true);
            HudStateController.LoadScene(typeof(LoadingBehaviour));
        }

        /// <summary>
        /// Opens the compose popup for the marker shown in the panel. popupSubscriptions is cleared
        /// first, so only the latest popup's apply and cancel buttons are handled.
        /// </summary>
        public void OnPlayerMarkerMessageClick(PlayerMarkerBehaviour behaviour)
        {
            var popup = panels.Activate<MessageLayerBehaviour>();
            popup.RenderCompose(behaviour.CurrentMarker);
            popupSubscriptions.Clear();
            popup.ApplyReceiver.Subscribe(SendMessage).AddTo(popupSubscriptions);
            popup.CancelReceiver.Subscribe(CloseMessagePanel).AddTo(popupSubscriptions);
        }

        private void CloseMessagePanel(MessageLayerBehaviour behaviour)
        {
            GameObjects.NotActive(behaviour.gameObject);
        }

        /// <summary>
        /// The recipient comes from the popup's OpponentMarker, not currentOpponent. The request is
        /// fired without waiting, and the popup is hidden straight away whatever the outcome.
        /// </summary>
        private void SendMessage(MessageLayerBehaviour behaviour)
        {
            PlayerMarkerEntity opponent = behaviour.OpponentMarker;

            var playerMessage = new PlayerMessageEntity()
            {
                MessageType = PlayerMessageType.PrivateType,
                Message = behaviour.ContentText
            };

            var putRequest = new PutInboxPrivateRequest(opponent.PlayerId, playerMessage);
            Executor.Execute(putRequest, true).FireAndForget<PlayerMessageEntity>();

            GameObjects.NotActive(behaviour.gameObject);
        }

        public void OnPlayerMarkerCancelClick(PlayerMarkerBehaviour playerMarkerLayer)
        {
            GameObjects.NotActive(playerMarkerLayer.gameObject);
        }
    }
}
