/*
 * Runs the main hub scene. It loads the player, their creatures and the creature types, renders
 * them through the root layer, and sends button clicks to other scenes by writing entries into the
 * shared Args dictionaries before calling LoadScene. The data arrives either through Args from the
 * previous scene or from Refresh, which zips the self and creatures requests and then fetches
 * creature types. RefreshPopups then compares stored rank ids with the new ones to chain the
 * collection and league unlock popups. Notification handlers are attached while the scene is
 * enabled and removed in OnDisable, and local reminders are rescheduled whenever notifications are
 * set up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JetBrains.Annotations;
using UniRx;
using UnityEngine;
using TelsaFen.MeldaVel.Client.Net.Http;
using TelsaFen.MeldaVel.Client.Native;
using TelsaFen.MeldaVel.Client.Scenes.Abilities;
using TelsaFen.MeldaVel.Client.Scenes.Achievements;
using TelsaFen.MeldaVel.Client.Scenes.Inbox;
using TelsaFen.MeldaVel.Client.Scenes.Settings;
using TelsaFen.MeldaVel.Client.Scenes.Loading;
using TelsaFen.MeldaVel.Client.Scenes.Map;
using TelsaFen.MeldaVel.Client.Scenes.Purchases;
using TelsaFen.MeldaVel.Client.Scenes.Ranks;
using TelsaFen.MeldaVel.Client.Scenes.Tutorial;
using TelsaFen.MeldaVel.Client.Scenes.Top;
using TelsaFen.MeldaVel.Client.Services.Analytics;
using TelsaFen.MeldaVel.Client.Sources;
using TelsaFen.MeldaVel.Client.Sources.Scenes.Main;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Creatures;
using TelsaFen.MeldaVel.Protocol.Markers;
using TelsaFen.MeldaVel.Protocol.Meta;
using TelsaFen.MeldaVel.Protocol.Notify;
using TelsaFen.MeldaVel.Protocol.Players;
using TelsaFen.MeldaVel.Protocol.Purchases;
using TelsaFen.MeldaVel.Protocol.Queue;
using Exception = System.Exception;

using static TelsaFen.MeldaVel.Client.Models.Meta;
using static TelsaFen.MeldaVel.Client.Models.Notifies;
using static TelsaFen.MeldaVel.Client.Native.AndroidPermissions;
using static TelsaFen.MeldaVel.Client.Scenes.Tutorial.TutorialScenarios;
using static HudStateController;
using static TelsaFen.MeldaVel.Client.Util.RichDictionary;
using static Storage;

using Debug = UnityEngine.Debug;

namespace TelsaFen.MeldaVel.Client.Scenes.Main
{
    public class MainBehaviour : BaseBehaviour
    {
        /// <summary>
        /// Keys under which a previous scene hands over the player, the creature list and the
        /// creature types through Args.ObjectArgs. OnEnable uses the first three only when all
        /// three are present. PlayerEntityArgsKey is also used when leaving for the leaderboard.
        /// </summary>
        public const string PlayerEntityArgsKey = "__mf_player_entity_key";
        public const string CreaturesEntityArgsKey = "__mf_creatures_entity_key";
        public const string CreaturesTypesArgsKey = "__mf_cretures_types_key";
        public const string ShowStarterAlertArgsKey = "__mf_show_starter_alert_key";
        public const string StarterBoxContentsArgsKey = "__mf_starter_box_contents_key";
        public const string TutorialBattleArgsKey = "__mf_tutorial_battle_key";

        /// <summary>
        /// Delays for the two local reminders. ReScheduleLocalNotifications converts them to whole
        /// seconds: 86400 for 24 hours and 259200 for 72 hours.
        /// </summary>
        private static readonly TimeSpan FirstDayNotifyTime = TimeSpan.FromHours(24);

        private static readonly TimeSpan ThirdDayNotifyTime = TimeSpan.FromHours(72);

        private const Permissions FineLocation = Permissions.ACCESS_FINE_LOCATION;

        /// <summary>
        /// Fixed ids of the two local reminders, so each reschedule can cancel the pending pair by
        /// id before scheduling new ones.
        /// </summary>
        private const int FirstDayNotifyId = 4096;
        private const int ThirdDayNotifyId = 4097;

        /// <summary>
        /// Creature type ids that get their own music track in ViewPagerCreatureChanged: 7 plays
        /// ernestoClip and 8 plays beaverClip.
        /// </summary>
        private const int CustomCharacter7Id = 7;
        private const int CustomCharacter8Id = 8;

        /// <summary>
        /// The scene camera is switched off while the reward layer shows a chest. It is switched
        /// back on when that layer closes or a request fails.
        /// </summary>
        [SerializeField]
        private Camera rootCamera;

        [SerializeField]
        private RootLayerBehaviour rootLayer;

        [SerializeField]
        private CollectionRankLayerBehaviour collectionRankLayer;

        [SerializeField]
        private RateMePopupBehavior rateMePopupLayer;

        [SerializeField]
        private FacebookAuthOffer fbAuthOffer;

        [SerializeField]
        private RewardLayerBehaviour rewardLayerBehaviour;

        [SerializeField]
		private AudioClip clip;

        [SerializeField]
		private AudioClip ernestoClip;

        [SerializeField]
		private AudioClip beaverClip;

        /// <summary>
        /// Latest data shown by the root layer, set either from scene args in OnEnable or by
        /// Refresh. Click handlers look up the selected creature in currentCreatures, so these
        /// fields must be loaded before those buttons are used.
        /// </summary>
        private PlayerEntity currentPlayer;

        private CreaturesListEntity currentCreatures;

        private CreaturesTypesListEntity currentCreaturesTypes;

        [UsedImplicitly]
        private void OnEnable()
        {
            Initialize();
            AudioPlayer.Instance.PlayLoop(clip, true);

            // Notifications are set up only after the tutorial. Outside Android and the editor,
            // the notification permission layer is shown once; after that, handlers are set up
            // unless the player refused. On Android or in the editor the layer is not shown here
            // and handlers are always set up.
            if (TutorialComplete)
            {
                if (!IsPermissionsLayerShowed(PermissionsLayerBehaviour.PermissionType.NOTIFY) && !RichUnity.isAndroid() && !RichUnity.IsAnyEditor())
                {
                    rootLayer.NotifyPermissionsLayerBehaviour.Render(PermissionsLayerBehaviour.PermissionType.NOTIFY);
                    GameObjects.Active(rootLayer.NotifyPermissionsLayerBehaviour.gameObject);
                }
                else
                {
                    if (!IsDenyNotifyUsage || RichUnity.isAndroid() || RichUnity.IsAnyEditor())
                    {
                        InitializeNotificationsHandler();
                        ReScheduleLocalNotifications();
                    }
                }
            }

            // Location upload starts on every enable, before the data load. TryUpdateLocation
            // returns early when the player has refused location.
            TryUpdateLocation();

            // When the previous scene passed all three entities, they are used directly and Args
            // is cleared after reading, with no server request. Otherwise Refresh loads
            // everything.
            if (
                    Args.ObjectArgs.ContainsKeySafe(PlayerEntityArgsKey) &&
                    Args.ObjectArgs.ContainsKeySafe(CreaturesEntityArgsKey) &&
                    Args.ObjectArgs.ContainsKeySafe(CreaturesTypesArgsKey)
               )
            {
                currentPlayer = (PlayerEntity)Args.ObjectArgs[PlayerEntityArgsKey];
                currentCreatures = (CreaturesListEntity)Args.ObjectArgs[CreaturesEntityArgsKey];
                currentCreaturesTypes = (CreaturesTypesListEntity)Args.ObjectArgs[CreaturesTypesArgsKey];
                Args.Clear();
                RefreshPopups(currentPlayer);
                rootLayer.Render(currentPlayer, currentCreatures, currentCreaturesTypes);
            }
            else
            {
                Refresh();
            }
        }

        [UsedImplicitly]
        private void Start()
        {
            Storage.IsMainSceneLoaded = true;

            // Wires the root layer's retry, creature pager, ranked reward and permission layer
            // results, plus the close events of the collection rank and reward layers, to this
            // class. These subscriptions are made once per Start, while the notification handlers
            // follow enable and disable.
            rootLayer.RetryReceiver.Subscribe(unit =>
            {
                Refresh();
            });

            rootLayer.ChangeCreatureReceiver.Subscribe(ViewPagerCreatureChanged);
            rootLayer.OpenClaimReceiver.Subscribe(OnRankedRewardOpenClick);
            rootLayer.InstantClaimReceiver.Subscribe(OnRankedRewardInstantClaimClick);
            rootLayer.NotifyPermissionsLayerBehaviour.OnResultsSubject.Subscribe(OnNotifyPermissionsLayerResult);
            rootLayer.LocationPermissionsLayerBehaviour.OnResultsSubject.Subscribe(OnLocationPermissionsLayerResult);
            rootLayer.CameraPermissionsLayerBehaviour.OnResultsSubject.Subscribe(OnCameraPermissionsResult);
            collectionRankLayer.CloseReceiver.Subscribe(OnCollectionRankCloseClick);
            rewardLayerBehaviour.CloseReceiver.Subscribe(OnRewardLayerCloseClick);

            // Runs once per Start and sends nothing when a country code is already stored.
            TryUpdateCountryCode();
        }

        [UsedImplicitly]
        private void OnDisable()
        {
            // Hides the root canvas and detaches the notification handlers while the scene is
            // inactive.
            GameObjects.NotActive(rootLayer.RootCanvas.gameObject);
            RemoveNotificationsHander();
        }

        [UsedImplicitly]
        private void OnApplicationPause(bool isPaused)
        {
            // Only on resume: the collection rank popup is closed and Refresh reloads the player
            // and creatures.
            if (!isPaused)
            {
                GameObjects.NotActive(collectionRankLayer.gameObject);
                Refresh();
            }
        }

        /// <summary>
        /// Most navigation handlers follow the same order: click sound, PlayLoop with false on the
        /// main clip, any Args entries the next scene reads, then LoadScene.
        /// </summary>
        public void OnLeaguesClick()
        {
            AudioPlayer.Instance.PlayPreloaded("ButtonClickSoundPrefab");
            // Puts a true flag under the leagues view mode key before loading the ranks scene.
            Args.BoolArgs = Args.BoolArgs.PutSafe("__mf_leagues_ranks_view_mode_key", true);
            AudioPlayer.Instance.PlayLoop(clip, false);
            LoadScene(typeof(RanksBehaviour));
        }

        public void OnSettingsClick()
        {
            AudioPlayer.Instance.PlayPreloaded("ButtonClickSoundPrefab");
            // Hands the current player to the settings scene under its own key, which is different
            // from PlayerEntityArgsKey.
            Args.ObjectArgs = Args.ObjectArgs.PutSafe("__player_entity_key", currentPlayer);
            AudioPlayer.Instance.PlayLoop(clip, false);
            LoadScene(typeof(SettingsBehaviour));
        }

        public void OnCollectionClick()
        {
            // During the tutorial, opening the collection completes step 6 once. The analytics
            // step 16 is sent only when this happens in tutorial battle 2.
            if (!TutorialComplete)
            {
                if (!TutorialStepCompleted(6))
                {
                    CompleteTutorialStep(6);

					if (TutorialScenarios.BattleIdCurrent == 2)
					{
                        AnalyticsWrapper.TrackV2TutorialStep(16);
					}
				}
			}

            AudioPlayer.Instance.PlayPreloaded("ButtonClickSoundPrefab");
            // First throws if no creature in currentCreatures has LastSelectedCreatureId, so this
            // needs loaded data and a matching stored selection. The creature and player are added
            // to ObjectArgs, keeping its other entries, for the abilities scene.
            var currentCreature = currentCreatures.Creatures.First(c => c.Id == LastSelectedCreatureId);
            Args.ObjectArgs = Args.ObjectArgs.PutSafe("__mf_creature_key", currentCreature);
            Args.ObjectArgs = Args.ObjectArgs.PutSafe("__mf_player_key", currentPlayer);
            AudioPlayer.Instance.PlayLoop(clip, false);
            LoadScene(typeof(AbilitiesBehaviour));
        }

        public void OnBattleClick()
        {
            AudioPlayer.Instance.PlayPreloaded("ButtonClickSoundPrefab");

            // With AR battles on, the camera permission layer appears whenever it has not been
            // shown yet or the player has refused the camera. OnCameraPermissionsResult calls back
            // into this method after an OS grant.
            if (ArBattleOn && (!IsPermissionsLayerShowed(PermissionsLayerBehaviour.PermissionType.CAMERA) || IsDenyCameraUsage))
            {
                rootLayer.CameraPermissionsLayerBehaviour.Render(PermissionsLayerBehaviour.PermissionType.CAMERA);
                GameObjects.Active(rootLayer.CameraPermissionsLayerBehaviour.gameObject);
            }
            else
            {
                var currentCreature = currentCreatures.Creatures.First(c => c.Id == LastSelectedCreatureId);
                int maxSkills = currentCreature.Spec.Root.MaxSkills;

                // The league queue is used when the empty AI flag is set, and the ranked queue
                // otherwise.
                var queueType = EmptyAiEnabled ? QueueType.League : QueueType.Ranked;

                // A creature with fewer active abilities than its spec's MaxSkills cannot queue.
                // The alert's Ok button destroys the alert and opens the collection through
                // OnCollectionClick, which also runs its tutorial step logic.
                if (currentCreature.ActiveAbilities.CountSafe() < maxSkills)
                {
                    var currentAlertLayer = AlertLayerBehaviour.NewInstance("ErrorSoundPrefab");
                    AlertLayerBehaviour.ApplyText(currentAlertLayer, Catalog.GetString("You need to have 8 cards in your deck to fight!"));
                    AlertLayerBehaviour.ApplyActions(currentAlertLayer,
                            new Dictionary<string, Action>
                            {
                                {
                                    Catalog.GetString("Ok"), () =>
                                    {
                                        Destroy(currentAlertLayer);
                                        OnCollectionClick();
                                    }
                                }
                            }
                    );
                }
                else
                {
                    var enqueueEntity = new EnqueueEntity
                    {
                        CreatureId = LastSelectedCreatureId,
                        Type = queueType
                    };
                    // ObjectArgs is replaced rather than merged, so the loading scene receives
                    // only the queue request and any other entries are dropped.
                    Args.ObjectArgs = new Dictionary<string, object>
                    {
                        { "__mf_queue_mode_key", enqueueEntity }
                    };

                    AnalyticsWrapper.TrackEnqueue();
                    AudioPlayer.Instance.PlayLoop(clip, false);
                    LoadScene(typeof(LoadingBehaviour));
                }
            }
        }

        public void OnTutorialBattleClick()
        {
            AudioPlayer.Instance.PlayPreloaded("ButtonClickSoundPrefab");
            {
                // Tutorial battles always use the league queue and carry the current tutorial
                // battle id as the AI step. ObjectArgs is replaced with just this entry.
                var enqueueEntity = new EnqueueEntity
                {
                    CreatureId = LastSelectedCreatureId,
                    Type = QueueType.League,
                    TutorialAiStep = BattleIdCurrent
                };
                Args.ObjectArgs = new Dictionary<string, object>
                {
                    { "__mf_queue_mode_key", enqueueEntity }
                };
            }

            // starting battles
            switch (BattleIdCurrent - 1)
            {
                // The switch works on BattleIdCurrent minus one, so each case matches the battle
                // id in its trailing comment. For example, BattleIdCurrent 3 gives case 2 and
                // tracks step 31. Battle 1 and ids above 5 track nothing.
                case 1: //2
					AnalyticsWrapper.TrackV2TutorialStep(18);
					break;
				case 2: //3
					AnalyticsWrapper.TrackV2TutorialStep(31);
					break;
				case 3: //4
					AnalyticsWrapper.TrackV2TutorialStep(48);
					break;
				case 4: //5
					AnalyticsWrapper.TrackV2TutorialStep(62);
					break;
            }

            AudioPlayer.Instance.PlayLoop(clip, false);
            LoadScene(typeof(LoadingBehaviour));
        }

        public void OnUnlockClick()
        {
            // Without enough of the second resource for the shown creature type, the player goes
            // straight to the shop scene, without the sound and music calls that the other exits
            // make.
            if (!rootLayer.EnoughResource2ForCurrentTypeId)
            {
                LoadScene(typeof(PurchasesBehaviour));
                return;
            }

            AudioPlayer.Instance.PlayPreloaded("PurchaseCompletePrefab");

            var currentTypeid = rootLayer.CurrentCreatureTypeId;
            // Buys a creature of the type shown in the pager. On success the new creature becomes
            // the selection, the spend is tracked with the cost read from the root layer at that
            // moment, and Refresh redraws the scene. Failures go to HandleException.
            Execute(new PostCreatureRequest(currentTypeid)).Subscribe(
                    r =>
                    {
                        LastSelectedCreatureId = r.Id;
                        AnalyticsWrapper.TrackResouce2ExpensePurchaseCreature(rootLayer.CurrentCreatureResource2Cost, r.TypeId);
                        Refresh();
                    },
                    HandleException);
        }

        public void OnClaimButtonClick()
        {
            // The lookup needs a creature with LastSelectedCreatureId. A reward is rendered only
            // when that creature has a current claim, using its marker.
            var currentCreature = currentCreatures.Creatures.First(c => c.Id == LastSelectedCreatureId);
            if ((currentCreature != null) && (currentCreature.CurrentClaim != null))
            {
                rootLayer.RenderReward(currentPlayer, currentCreature.CurrentClaim.MarkerEntity);
            }
        }

        public void OnChangeCreatureClick()
        {
            AudioPlayer.Instance.PlayPreloaded("ButtonClickSoundPrefab");
            // Same hand-off to the abilities scene as OnCollectionClick, but without the tutorial
            // step logic.
            var currentCreature = currentCreatures.Creatures.First(c => c.Id == LastSelectedCreatureId);
            Args.ObjectArgs = Args.ObjectArgs.PutSafe("__mf_creature_key", currentCreature);
            Args.ObjectArgs = Args.ObjectArgs.PutSafe("__mf_player_key", currentPlayer);
            AudioPlayer.Instance.PlayLoop(clip, false);
            LoadScene(typeof(AbilitiesBehaviour));
        }

        public void OnShopClick()
        {
            AudioPlayer.Instance.PlayPreloaded("ButtonClickSoundPrefab");
            AudioPlayer.Instance.PlayLoop(clip, false);
            LoadScene(typeof(PurchasesBehaviour));
        }

        public void OnLeaderBoardClick()
        {
            AudioPlayer.Instance.PlayPreloaded("ButtonClickSoundPrefab");
            // The leaderboard scene receives the player under PlayerEntityArgsKey, the same key
            // this scene reads in OnEnable.
            Args.ObjectArgs = Args.ObjectArgs.PutSafe(PlayerEntityArgsKey, currentPlayer);
            AudioPlayer.Instance.PlayLoop(clip, false);
            LoadScene(typeof(TopBehaviour));
        }

        public void OnAchievementsClick()
        {
            AudioPlayer.Instance.PlayPreloaded("ButtonClickSoundPrefab");
            AudioPlayer.Instance.PlayLoop(clip, false);
            LoadScene(typeof(AchievementsBehaviour));
        }

        public void OnMapClick()
        {
            // The map needs fine location allowed by the OS and not refused in the app. Otherwise
            // the location permission layer is shown, and OnLocationPermissionsLayerResult
            // re-enters this method after an OS grant.
            if (!IsAllowed(Permissions.ACCESS_FINE_LOCATION) || IsDenyLocationUsage)
            {
                rootLayer.LocationPermissionsLayerBehaviour.Render(PermissionsLayerBehaviour.PermissionType.LOCATION);
                GameObjects.Active(rootLayer.LocationPermissionsLayerBehaviour.gameObject);
            }
            else
            {
                AudioPlayer.Instance.PlayPreloaded("ButtonClickSoundPrefab");
                AudioPlayer.Instance.PlayLoop(clip, false);

                // Uses the same offset as OnTutorialBattleClick: battle ids 2 to 5 map to cases 1
                // to 4. For example, battle 4 tracks step 36.
                switch (TutorialScenarios.BattleIdCurrent - 1)
                {
                    case 1: //2
                        AnalyticsWrapper.TrackV2TutorialStep(7);
                        break;
                    case 2: //3
                        AnalyticsWrapper.TrackV2TutorialStep(23);
                        break;
                    case 3: //4
                        AnalyticsWrapper.TrackV2TutorialStep(36);
                        break;
                    case 4: //5
                        AnalyticsWrapper.TrackV2TutorialStep(54);
                        break;
                }

                Args.ObjectArgs = Args.ObjectArgs.PutSafe("__mf_map_current_player_key", currentPlayer);
                LoadScene(typeof(MapBehaviour));
            }
        }

        public void OnInboxClick()
        {
            AudioPlayer.Instance.PlayPreloaded("ButtonClickSoundPrefab");
            AudioPlayer.Instance.PlayLoop(clip, false);
            LoadScene(typeof(InboxBehaviour));
        }

        public void OnCollectionRanksClick()
        {
            AudioPlayer.Instance.PlayPreloaded("ButtonClickSoundPrefab");
            // Shows progress while the ranks load. On success the root layer is rendered again and
            // the rank popup opens; failures go to HandleException.
            rootLayer.RenderProgress();
            Execute(new GetCollectionRanksRequest()).Subscribe(
                    r =>
                    {
                        var currentRankId = currentPlayer.CollectionRank.Current.RankId;
                        // The entry for the player's current rank must exist, or First throws. The
                        // entry for the next rank id uses FirstOrDefault and is null when no
                        // higher rank is listed. For example, current rank 4 passes entries 4 and
                        // 5 to the layer.
                        var nextRanked = r.CollectionRanks.First(c => c.RankLayer.RankId == currentRankId);
                        var nextNextRanked = r.CollectionRanks
                            .FirstOrDefault(c => c.RankLayer.RankId == currentRankId + 1);

                        rootLayer.Render(currentPlayer, currentCreatures, currentCreaturesTypes);
                        collectionRankLayer.Render(currentPlayer.CollectionRank, nextRanked, nextNextRanked);
                        GameObjects.Active(collectionRankLayer.gameObject);
                    },
                    HandleException);
        }

        public void OnCollectionRankCloseClick(Unit unit)
        {
            GameObjects.NotActive(collectionRankLayer.gameObject);
        }

        public void OnCreatureActionTriggerClick()
        {
            rootLayer.RenderCreatureAction();
        }

        private void OnRankedRewardOpenClick(MarkerEntity markerEntity)
        {
            // Locks the reward layer and the pager and swaps the scene camera for the reward layer
            // before the requests start.
            rootLayer.RankedRewardLayer.IsInterractable(false);
            rootLayer.ViewPagerActive(false);
            GameObjects.NotActive(rootCamera.gameObject);
            GameObjects.Active(rewardLayerBehaviour.gameObject);

            var chestFetcher = FetchChestPrefabForRankId(markerEntity.RankId);
            var postApplyRequest = Execute(new PutApplyRequest(markerEntity.Uuid));

            // Zip waits for both the apply request and the chest prefab for this rank. Only when
            // both arrive is the ranked reward layer hidden and the chest instantiated at the
            // origin and passed, with the purchase result, to the reward layer. If either fails,
            // the error handler restores the camera, pager and interactivity, hides both layers
            // and calls Refresh, without rendering an error message.
            Observable.Zip(postApplyRequest, chestFetcher, (r, b) => new { r, b })
                .Subscribe(
                        results =>
                        {
                            var chestPrefab = results.b;
                            var purchaseEntity = results.r;

                            rootLayer.RankedRewardLayer.IsInterractable(true);
                            GameObjects.NotActive(rootLayer.RankedRewardLayer.gameObject);

                            var creatingBox = Instantiate(chestPrefab, Vector3.zero, Quaternion.identity);
                            rewardLayerBehaviour.Render(purchaseEntity, creatingBox);
                        },
                        _ =>
                        {
                            rootLayer.RankedRewardLayer.IsInterractable(true);
                            GameObjects.Active(rootCamera.gameObject);
                            rewardLayerBehaviour.HideLayer();
                            rootLayer.ViewPagerActive(true);
                            GameObjects.NotActive(rootLayer.RankedRewardLayer.gameObject);
                            Refresh();
                        }
                        );
        }

        private void OnRankedRewardInstantClaimClick(MarkerEntity markerEntity)
        {
            rootLayer.RankedRewardLayer.IsInterractable(false);
            // Claims the reward instantly. On success the ranked reward layer is hidden and the
            // same marker goes through OnRankedRewardOpenClick, which applies it and shows the
            // chest. On failure the layer is only unlocked and hidden.
            Execute(new PutClaimInstantRequest(markerEntity.Uuid)).Subscribe(
                    r =>
                    {
                        rootLayer.RankedRewardLayer.IsInterractable(true);
                        GameObjects.NotActive(rootLayer.RankedRewardLayer.gameObject);
                        OnRankedRewardOpenClick(markerEntity);
                    },
                    _ =>
                    {
                        rootLayer.RankedRewardLayer.IsInterractable(true);
                        GameObjects.NotActive(rootLayer.RankedRewardLayer.gameObject);
                    });
        }

        private void OnRewardLayerCloseClick(Unit unit)
        {
            // Reverses what OnRankedRewardOpenClick changed and reloads the player and creatures.
            GameObjects.Active(rootCamera.gameObject);
            rootLayer.ViewPagerActive(true);
            rewardLayerBehaviour.HideLayer();
            Refresh();
        }

        public void Refresh()
        {
            // Loads in two stages. The player and creatures requests run together and Zip waits
            // for both; then the creature types request runs. Rendering happens only after all
            // three have arrived.
            rootLayer.RenderProgress();

            var playerEntityRequest = Execute(new GetSelfRequest());
            var creaturesEntityRequest = Execute(new GetSelfCreaturesRequest());

            Observable.Zip(playerEntityRequest, creaturesEntityRequest, (p, c) => new { p, c })
                .Subscribe(
                        r =>
                        {
                            currentPlayer = r.p;
                            currentCreatures = r.c;

                            // Any positive Elo points mark the tutorial complete, whatever the
                            // stored tutorial steps say.
                            if(currentPlayer.EloRank.CurrentPoints > 0)
                            {
                                TutorialComplete = true;
                            }

                            var typesRequest = Execute(new GetCreaturesTypesRequest());
                            typesRequest.Subscribe(tx =>
                            {
                                currentCreaturesTypes = tx;
                                // Popups are evaluated before the render, and Args is cleared
                                // after it. A failure in either stage goes to HandleException.
                                RefreshPopups(r.p);
                                rootLayer.Render(r.p, r.c, currentCreaturesTypes);
                                Args.Clear();
                            }, HandleException);
                        },
                        HandleException
                        );
        }

        /// <summary>
        /// Compares rank ids stored from the previous run with the player's current ones, stores
        /// the new ones, and decides which popups to show. A stored id of 0 means nothing was
        /// stored, so no league or collection popup appears on the first run.
        /// </summary>
        private void RefreshPopups(PlayerEntity player)
        {
            var currentLeagueId = player.EloRank.Current.LeagueId;
            var lastLeagueId = LastLeagueRankId;

            var currentCollectionId = player.CollectionRank.Current.RankId;
            var lastCollectionId = LastCollectionRankId;

            LastLeagueRankId = currentLeagueId;

            // The collection rank is stored from currentPlayer, not from the argument. Both
            // callers set currentPlayer to that same player before calling.
            LastCollectionRankId = currentPlayer.CollectionRank.Current.RankId;

            // leagueUp needs a higher league id than the stored one; leagueChanged is true on any
            // difference. Stored 3 and current 2 gives only leagueChanged, so the background
            // refreshes but no unlock layer appears; stored 2 and current 3 gives both.
            // collectionUp is true on any change from a stored rank unless the current rank is 1:
            // stored 4 and current 5 shows the unlock layer.
            var leagueUp = (lastLeagueId != 0) && (lastLeagueId < currentLeagueId);
            var leagueChanged = (lastLeagueId != 0) && !(lastLeagueId == currentLeagueId);
            var collectionUp = (currentCollectionId != 1) && (lastCollectionId != 0) && !(lastCollectionId == currentCollectionId);

            // The league popup is chained after the collection one. It appears after the
            // collection layer emits, or at once when the collection rank did not change.
            ShowCollectionUpIfNedeed(collectionUp, currentCollectionId)
                .Subscribe(r =>
                {
                    ShowLeagueUpIfNeeded(leagueUp, leagueChanged, currentLeagueId);
                });

            // The rate and Facebook offers are considered only when neither unlock popup was
            // triggered. Both may show in the same pass if both are eligible.
            if (!leagueUp && !collectionUp)
            {
                if(rateMePopupLayer.IsEligibleForPopup())
                {
                    rateMePopupLayer.Render();
                    GameObjects.Active(rateMePopupLayer.gameObject);

                    AudioPlayer.Instance.PlayPreloaded("RateMeSoundPrefab");
                }

                if(fbAuthOffer.IsEligibleForPopup(player))
                {
                    fbAuthOffer.Render(currentPlayer);
                    GameObjects.Active(fbAuthOffer.gameObject);

                    AudioPlayer.Instance.PlayPreloaded("RateMeSoundPrefab");
                }
            }
        }

        /// <summary>
        /// Returns a ReplaySubject so that the value emitted synchronously in the no-change branch
        /// still reaches the caller, which subscribes after this returns. If the ranks request
        /// fails, HandleException runs and the subject never emits, so nothing chained after it
        /// runs.
        /// </summary>
        private IObservable<Unit> ShowCollectionUpIfNedeed(bool collectionUp, int currentCollectionId)
        {
            var result = new ReplaySubject<Unit>();

            if (collectionUp)
            {
                Execute(new GetCollectionRanksRequest()).Subscribe(
                        r =>
                        {
                            // Looks up the entries for the current rank id and for the id one
                            // below it, and passes the lower one first. Both must exist, or First
                            // throws. For example, rank 5 looks up 5 and 4.
                            var currentCollectionRanked = r.CollectionRanks.First(l => l.RankLayer.RankId
                                    == currentCollectionId);
                            var nextCollectionRanked = r.CollectionRanks.First(l => l.RankLayer.RankId
                                    == currentCollectionId - 1);

                            rootLayer.RenderCollectionUnkockLayer(currentPlayer.CollectionRank,
                                                                  nextCollectionRanked,
                                                                  currentCollectionRanked)
                                .Subscribe(rp => { result.OnNext(rp); });
                        },
                        HandleException);
            }
            else
            {
                result.OnNext(Unit.Default);
            }

            return result;
        }

        /// <summary>
        /// Refreshes the background on any league change, then shows the unlock layer only for a
        /// rise. It uses the same ReplaySubject pattern as ShowCollectionUpIfNedeed.
        /// </summary>
        private ReplaySubject<Unit> ShowLeagueUpIfNeeded(bool leagueUp, bool leagueChanged, int currentLeagueId)
        {
            var result = new ReplaySubject<Unit>();

            if (leagueChanged)
            {
                rootLayer.RefreshBackground();
            }

            if (leagueUp)
            {
                Execute(new GetLeaguesRanksRequest()).Subscribe(
                      r =>
                      {
                          // The league ranks list must contain the current league id, or First
                          // throws.
                          var currentLeagueRanked = r.LeagueRanks.First(l => l.RankLayer.LeagueId == currentLeagueId);
                          rootLayer.RenderLeagueUnkockLayer(currentPlayer, currentLeagueRanked)
                                .Subscribe(rp => { result.OnNext(rp); });
                      },
                      HandleException);
            }
            else
            {
                result.OnNext(Unit.Default);
            }

            return result;
        }

        private void HandleException(Exception ex)
        {
            // Shared error path. It undoes the UI changes the reward flows make (locked reward
            // layer, disabled camera, shown reward layer) before rendering the message from
            // HttpException.DefaultMessage.
            rootLayer.RankedRewardLayer.IsInterractable(true);
            rootCamera.enabled = true;
            GameObjects.Active(rootCamera.gameObject);
            rewardLayerBehaviour.HideLayer();
            GameObjects.NotActive(rootLayer.RankedRewardLayer.gameObject);
            var reason = HttpException.DefaultMessage(ex, Catalog);
            rootLayer.RenderError(reason);
        }

        private void ViewPagerCreatureChanged(int typeId)
        {
            // Type ids 7 and 8 switch to their own tracks. Any other type restores the main loop
            // only if another clip is playing, so scrolling between ordinary creatures does not
            // restart it.
            if (typeId == CustomCharacter7Id)
            {
                AudioPlayer.Instance.PlayLoop(ernestoClip, false);
            }
            else if (typeId == CustomCharacter8Id)
            {               
                AudioPlayer.Instance.PlayLoop(beaverClip, false);
            }
            else if (AudioPlayer.Instance.CurrentClip != clip)
            {
                AudioPlayer.Instance.PlayLoop(clip, false);
            }
        }

        private void TryUpdateCountryCode()
        {
            // The country code is stored only after the update request succeeds, so a failed
            // attempt is tried again on the next Start.
            var lastKnown = LastCountryCode;

            if (string.IsNullOrEmpty(lastKnown))
            {
                this.TryFetchCountryCode().Subscribe(code =>
                {
                    var request = new PutUpdateCountryRequest(code);

                    ExecuteRaw(request).Subscribe(r =>
                    {
                        LastCountryCode = code;
                    });
                });
            }
        }

        private IObservable<string> TryFetchCountryCode()
        {
            // Two chained raw requests: the IP text from the first, decoded as UTF-8, is sent to
            // the country lookup, and that UTF-8 reply goes through ParseCountryCodeOrNull. Select
            // yields an observable of observables, and Merge flattens it into a stream of parsed
            // codes.
            return Observable.Merge(
                ExecuteRaw(new GetIpRequest(), false).Select(r =>
                {
                    var ipResolved = Encoding.UTF8.GetString(r.Bytes);
                    return ExecuteRaw(new GetCountryRequest(ipResolved), false).Select(rw =>
                    {
                        var geoResolved = Encoding.UTF8.GetString(rw.Bytes);
                        return GetCountryRequest.ParseCountryCodeOrNull(geoResolved);
                    });
                })
                );
        }

        private void TryUpdateLocation()
        {
            // Nothing is sent when the player has refused location.
            if (IsDenyLocationUsage) return;

            var locationBehaviour = GetComponent<LocationBehaviour>();

            if (null != locationBehaviour)
            {
                if (!locationBehaviour.gameObject.activeSelf)
                {
                    GameObjects.Active(locationBehaviour.gameObject);
                }

                if (locationBehaviour.Receiver == null) return;

                // Each position from the receiver is posted with the player's map visibility
                // setting, with x as latitude and y as longitude. The request is not awaited, and
                // errors from the receiver are ignored.
                locationBehaviour.Receiver.Subscribe(
                        latLng =>
                        {
                            var latitude = latLng.x;
                            var longitude = latLng.y;

                            Execute(new PutLatLngRequest(latitude, longitude, VisibleOnMap)).FireAndForget();
                        }, ex =>
                        {
                        });
            }
        }

        private void OnNotifyPermissionsLayerResult(PermissionsLayerBehaviour.PermissionResult result)
        {
            // A grant clears the stored refusal and sets up handlers and reminders. In every case
            // the layer is marked shown, so OnEnable does not show it again, and then hidden.
            if (result.Granted)
            {
                IsDenyNotifyUsage = false;
                InitializeNotificationsHandler();
                ReScheduleLocalNotifications();
            }

            SetPermissionsLayerShowed(PermissionsLayerBehaviour.PermissionType.NOTIFY, true);
            GameObjects.NotActive(rootLayer.NotifyPermissionsLayerBehaviour.gameObject);
        }

        private void OnLocationPermissionsLayerResult(PermissionsLayerBehaviour.PermissionResult result)
        {
            // A grant in the layer leads to the OS request. After an OS grant the refusal flag is
            // cleared, the layer is marked shown, and OnMapClick runs again, this time passing its
            // check. An OS refusal only hides the layer. A refusal in the layer stores the
            // refusal, which also stops TryUpdateLocation.
            if (result.Granted)
            {
                Request(Permissions.ACCESS_FINE_LOCATION, () =>
                {
                    IsDenyLocationUsage = false;
                    SetPermissionsLayerShowed(PermissionsLayerBehaviour.PermissionType.LOCATION, true);
                    GameObjects.NotActive(rootLayer.LocationPermissionsLayerBehaviour.gameObject);
                    OnMapClick();
                }, () =>
                {
                    GameObjects.NotActive(rootLayer.LocationPermissionsLayerBehaviour.gameObject);
                });
            }
            else
            {
                IsDenyLocationUsage = true;
                GameObjects.NotActive(rootLayer.LocationPermissionsLayerBehaviour.gameObject);
            }
        }

        private void OnCameraPermissionsResult(PermissionsLayerBehaviour.PermissionResult result)
        {
            // Every path marks the camera layer as shown and hides it. Only an OS grant clears the
            // refusal and re-enters OnBattleClick. Any refusal sets IsDenyCameraUsage, so
            // OnBattleClick shows the layer again on the next attempt while AR battles are on.
            if (result.Granted)
            {
                Request(Permissions.CAMERA, () =>
                {
                    SetPermissionsLayerShowed(PermissionsLayerBehaviour.PermissionType.CAMERA, true);
                    IsDenyCameraUsage = false;
                    GameObjects.NotActive(rootLayer.CameraPermissionsLayerBehaviour.gameObject);
                    OnBattleClick();
                }, () =>
                {
                    SetPermissionsLayerShowed(PermissionsLayerBehaviour.PermissionType.CAMERA, true);
                    IsDenyCameraUsage = true;
                    GameObjects.NotActive(rootLayer.CameraPermissionsLayerBehaviour.gameObject);
                });
            }
            else
            {
                SetPermissionsLayerShowed(PermissionsLayerBehaviour.PermissionType.CAMERA, true);
                IsDenyCameraUsage = true;
                GameObjects.NotActive(rootLayer.CameraPermissionsLayerBehaviour.gameObject);
            }
        }

        private void InitializeNotificationsHandler()
        {
            // The notification badge is hidden each time handlers are set up;
            // OnNotificationsReceived shows it again.
            rootLayer.NotifyBadgeActive(false);

            var manager = UTNotifications.Manager.Instance;

            // The handlers are added each time this runs. RemoveNotificationsHander takes all of
            // them off again, so they are not left attached more than once.
            manager.OnSendRegistrationId += OnInnerSendRegistrationId;
            manager.OnNotificationsReceived += OnNotificationsReceived;
            manager.OnNotificationClicked += OnNotificationClicked;

            manager.Initialize(true, 0, false);
        }

        private void RemoveNotificationsHander()
        {
            var manager = UTNotifications.Manager.Instance;
            manager.OnNotificationsReceived -= OnNotificationsReceived;
            manager.OnSendRegistrationId -= OnInnerSendRegistrationId;
            manager.OnNotificationClicked -= OnNotificationClicked;
        }

        private void OnNotificationClicked(UTNotifications.ReceivedNotification notification)
        {
            // Tapping any notification opens the inbox scene.
            LoadScene(typeof(InboxBehaviour));
        }

        private void OnNotificationsReceived(IList<UTNotifications.ReceivedNotification> notifications)
        {
            // Each received notification plays one sound: the battle sound when its userData type
            // matches the battle message type, otherwise the general one. The badge is shown
            // afterwards. Nothing happens when rootLayer is gone.
            if (null != rootLayer)
            {
                foreach (var notification in notifications)
                {
                    var data = notification.userData;
                    if (data.ContainsKey(TypeKey))
                    {
                        var type = data[TypeKey];
                        if (type == FetchMessageType(PlayerMessageType.BattleType))
                        {
                            AudioPlayer.Instance.PlayPreloaded("BattleNotifySoundPrefab");
                        }
                        else
                        {
                            AudioPlayer.Instance.PlayPreloaded("NotifySoundPrefab");
                        }
                    }
                    else
                    {
                        AudioPlayer.Instance.PlayPreloaded("NotifySoundPrefab");
                    }
                }

                rootLayer.NotifyBadgeActive(true);
            }
        }

        private void OnInnerSendRegistrationId(string providerName, string registrationId)
        {
            // Empty ids are not sent. Apple builds register as iOS, or as iOS sandbox when the
            // APNs sandbox define is on; every other platform registers as Android. The put
            // request is fired without waiting for a result.
            if (!string.IsNullOrEmpty(registrationId))
            {
                NotifyTokenType tokenType;
                if (Defines.ApnsSandboxEnabled())
                {
                    tokenType = RichUnity.isApple() ? NotifyTokenType.IosSandbox : NotifyTokenType.Android;
                }
                else
                {
                    tokenType = RichUnity.isApple() ? NotifyTokenType.Ios : NotifyTokenType.Android;
                }

                var token = new NotifyTokenEntity
                {
                    TokenType = tokenType,
                    TokenContent = registrationId
                };

                BaseBehaviour.ExecuteRaw(new PutNotifyRegisterRequest(token)).FireAndForget();
            }
        }

        private void ReScheduleLocalNotifications()
        {
            var manager = UTNotifications.Manager.Instance;
            // Cancelling both fixed ids first means repeated calls replace the pending pair
            // instead of adding more. The app badge is reset to 0.
            manager.CancelNotification(FirstDayNotifyId);
            manager.CancelNotification(ThirdDayNotifyId);

            manager.SetBadge(0);

            var firstDayNotifyTimeSeconds = (int)FirstDayNotifyTime.TotalSeconds;
            var thirdDayNotifyTimeSeconds = (int)ThirdDayNotifyTime.TotalSeconds;

            var titleStr = Catalog.GetString("Hey, Master!");
            var first24HoursNotifyStr = Catalog.GetString("The rest is over! Show them what you can do!");
            var second24HoursNotifyStr = Catalog.GetString("Enjoying the rest? Other Aroland warriors are getting a hold of you! Get back into the arena!");


            // Both reminders count from now, 86400 and 259200 seconds ahead. They share the title
            // and the remaining arguments and differ only in delay, text and id.
            manager.ScheduleNotification(
                    firstDayNotifyTimeSeconds,
                    titleStr,
                    first24HoursNotifyStr,
                    FirstDayNotifyId,
                    null,
                    "mf_meldavel_notify_1",
                    1
                    );

            manager.ScheduleNotification(
                    thirdDayNotifyTimeSeconds,
                    titleStr,
                    second24HoursNotifyStr,
                    ThirdDayNotifyId,
                    null,
                    "mf_meldavel_notify_1",
                    1
                    );
        }
    }
}
