/*
 * Drives the loading screen, which runs in one of two modes. In start-up mode it checks the
 * network and asks the server whether this client is compatible, then authorizes a guest if
 * needed. It then fetches the player, their creatures and the creature types, copies or downloads
 * asset bundles, and finally opens the main scene or a tutorial battle. In queue mode it enqueues
 * the EnqueueEntity found in Args.ObjectArgs, polls until a match is found, builds the arena
 * arguments and loads the arena scene. Each step is chained through UniRx subscriptions, and
 * request failures go to HandleException. The fields layerMode, bundlesToDownload and
 * isForceQuitArena carry state between these asynchronous steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using JetBrains.Annotations;
using TelsaFen.MeldaVel.Client.Assets.Sources;
using TelsaFen.MeldaVel.Client.Assets.Sources.Bundles;
using TelsaFen.MeldaVel.Client.Models;
using TelsaFen.MeldaVel.Client.Net.Http;
using TelsaFen.MeldaVel.Client.Scenes.Arena;
using TelsaFen.MeldaVel.Client.Scenes.Main;
using TelsaFen.MeldaVel.Client.Scenes.Settings;
using TelsaFen.MeldaVel.Client.Services.Analytics;
using TelsaFen.MeldaVel.Client.Services.Store;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Abilities;
using TelsaFen.MeldaVel.Protocol.Auth;
using TelsaFen.MeldaVel.Protocol.Creatures;
using TelsaFen.MeldaVel.Protocol.Meta;
using TelsaFen.MeldaVel.Protocol.Purchases;
using TelsaFen.MeldaVel.Protocol.Queue;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TelsaFen.MeldaVel.Client.Scenes.Loading
{
    public class LoadingBehaviour : BaseBehaviour
    {
        /// <summary>
        /// Number of developer button presses that opens the settings scene. StartLoading resets
        /// the counter, so all the presses must happen within one loading attempt.
        /// </summary>
        private const int DeveloperSettingsUnlockCount = 7;

        /// <summary>
        /// Launch options are read from Args. An entry under QueueModeArgsKey selects queue mode.
        /// For PrivateQueueArgsKey and NoIntroSoundArgsKey only the presence of the key is checked,
        /// never its value.
        /// </summary>
        public const string QueueModeArgsKey = "__mf_queue_mode_key";
        public const string PrivateQueueArgsKey = "__mf_private_queue_key";
        public const string NoIntroSoundArgsKey = "__mf_no_intro_sound_key";

        /// <summary>
        /// QueueQueryDelay is the wait before each queue poll. EmptyQueryDelay is the pause before
        /// the tutorial battle is enqueued.
        /// </summary>
        private static readonly TimeSpan QueueQueryDelay = TimeSpan.FromSeconds(1.5);
        private static readonly TimeSpan EmptyQueryDelay = TimeSpan.FromSeconds(4);

        [SerializeField] private RootLayerBehaviour rootLayer;
        [SerializeField] private AudioClip clip;

        /// <summary>
        /// Decides what OnActionButtonClick does: restart loading in StartUp, or dequeue and return
        /// to the main scene in Queue.
        /// </summary>
        private LayerMode layerMode;
        private int developerButtonClicks;
        /// <summary>
        /// Filled by TryDownloadsBundleImpl and read again by OnAllowDownloadOverCarrier after the
        /// carrier dialog. AuthorizeGuest resets it to null.
        /// </summary>
        private HashSet<BundleDownloadModel> bundlesToDownload;
        /// <summary>
        /// Set by Stop. While it is true, QueryQueueLoop and LoadArena return early, so a pending
        /// poll or match result is dropped instead of loading the arena.
        /// </summary>
        private bool isForceQuitArena;

        [UsedImplicitly]
        private void Awake()
        {
            // Caps the frame rate and forces a fixed portrait resolution on Android and iOS only.
            Application.targetFrameRate = 30;
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
                Screen.SetResolution(480, 800, false);

            // The Facebook SDK is initialized only once; later launches just report app
            // activation.
            if (FB.IsInitialized)
                FB.ActivateApp();
            else
                FB.Init();

            AnalyticsWrapper.Initialize();
            // Initialize is called from the subscription, so it runs only after the messages for
            // the current culture have been delivered.
            Messages.Initialize(Locale.CurrentCultureInfo()).Subscribe(msg => { Initialize(); });
            Ads.Initialize();

            if (!Storage.SoundEnabled)
            {
                // Muting the listener silences every clip, including the intro clip played in
                // RunStartUpMode.
                AudioListener.volume = 0;
            }
        }

        [UsedImplicitly]
        private void OnEnable()
        {
            // The tutorial analytics call is wrapped so that a tracking failure is only logged and
            // never stops StartLoading from running.
            try {
                if (! Storage.TutorialComplete) {
                    AnalyticsWrapper.TrackV2TutorialStep(1, 0, string.Empty, 0, 0);
                }
            } catch (Exception ex) {
                Debug.LogException(ex);
            }

            StartLoading();
        }

        /// <summary>
        /// Entry point for every loading attempt, including a retry from the action button. It
        /// clears the abort flag and the developer counter, then picks the mode by whether
        /// QueueModeArgsKey is present in Args.
        /// </summary>
        public void StartLoading()
        {
            AnalyticsWrapper.TrackRenderLoadingBehaviour();

            isForceQuitArena = false;
            developerButtonClicks = 0;

            if (Args.ObjectArgs.ContainsKeySafe(QueueModeArgsKey))
                RunQueueMode();
            else
                RunStartUpMode();
        }

        private void RunQueueMode()
        {
            // Queue mode shows the cancel button from the start.
            rootLayer.SetCancelButtonActive(true);
            rootLayer.ClearProgress(5f);

            // When the stored value is missing or is not an EnqueueEntity, an error is shown
            // instead. layerMode is still set to Queue, so Cancel takes the dequeue path back to
            // the main scene.
            if (Args.ObjectArgs[QueueModeArgsKey] is EnqueueEntity queueEntity) {
                RunQueueMode(queueEntity);
            } else {
                layerMode = LayerMode.Queue;
                rootLayer.RenderError(Catalog.GetString("Can't queue player for battle."), true, Catalog.GetString("Cancel"));
            }
        }

        /// <summary>
        /// Aborts queue waiting: clears the message and sets the flag that makes later polls and
        /// arena loading return early.
        /// </summary>
        public void Stop()
        {
            isForceQuitArena = true;
            rootLayer.RenderProgressMessage(string.Empty);
            rootLayer.ClearProgress(float.MaxValue);
        }

        private void RunStartUpMode()
        {
            rootLayer.SetCancelButtonActive(false);
            // Passes a larger value when the launch will continue straight into the tutorial
            // battle.
            rootLayer.ClearProgress(IsLaunchingWithBattle() ? 12 : 4);

            var internetReachability = Application.internetReachability;
            switch (internetReachability) {
                case NetworkReachability.NotReachable:
                    rootLayer.RenderError(Catalog.GetString("Can't connect. Check your network."), true, "Retry");
                    break;
                default:
                    // With StartUp set, the Retry button on any later error restarts StartLoading.
                    layerMode = LayerMode.StartUp;

                    if (! Args.BoolArgs.ContainsKeySafe(NoIntroSoundArgsKey)) {
                        AudioPlayer.Instance.Play (clip);
                    }

                    // On a compatible reply it stores the tile URL format and creates the
                    // AppleStore before authorizing. An incompatible reply shows the out-of-date
                    // message with Retry.
                    IObservable<CompatibilityEntity> compatibilityObservable = Execute(new GetCompatibilityRequest ());
                    compatibilityObservable.Subscribe (r => {
                        if (r.IsCompatible) {
                            Storage.TilesUrlFormat = r.TilesUrlFormat;
                            AppleStore.GetOrCreate();
                            AuthorizeGuest();
                        } else {
                            HandleNotCompatibleException();
                        }
                    }, HandleException);

                    break;
            }
        }



        /// <summary>
        /// The private-queue flag is read before Args.Clear, because Clear removes it. The waiting
        /// message is shown only once the tutorial is complete.
        /// </summary>
        protected void RunQueueMode(EnqueueEntity entity)
        {
            layerMode = LayerMode.Queue;
            var message = Args.BoolArgs.ContainsKeySafe(PrivateQueueArgsKey)
                ? Catalog.GetString("Waiting for opponent to accept the battle.")
                : Catalog.GetString("Searching for another great warrior of Aroland.");

            Args.Clear();

            rootLayer.RenderProgressMessage(Storage.TutorialComplete ? message : string.Empty);

            // ExecuteRaw returns the raw body. If that body parses as a PassEntity, the match
            // state is handled at once; otherwise polling starts.
            var obs = BaseBehaviour.ExecuteRaw(new PostEnqueueRequest (entity));
            obs.Subscribe(r => {
                PassEntity passEntity = r.Bytes.parseBytesOrNull<PassEntity>();

                if (passEntity != null) {
                    HandlePassEntity(passEntity);
                } else {
                    QueryQueueLoop();
                }
            }, HandleException);
        }

        /// <summary>
        /// An already authorized player goes straight to LoadMain without the starter box. A new
        /// guest gets credentials stored, is marked to complete the tutorial locally, and has an
        /// initial box requested keyed by the device identifier, which LoadMain then shows.
        /// </summary>
        private void AuthorizeGuest()
        {
            bundlesToDownload = null;

            if (Storage.Authorized) {
                AnalyticsWrapper.TrackPlayerAuthorized(Storage.PlayerIndexId, false);
                LoadMain(false);
            } else {
                AuthEntity entity = new AuthEntity { Type = AccountType.Guest };

                Execute(new PostAuthRequest (entity))
                    .Subscribe(r => {

                            Storage.PlayerIndexId = r.PlayerIndexId;
                            Storage.Token = r.AccessToken;
                            Storage.BattleKey = r.BattleKey;
                            Storage.ShouldCompleteTutorialLocally = true;

                            AnalyticsWrapper.TrackPlayerAuthorized(Storage.PlayerIndexId, true);

                            string guid = SystemInfo.deviceUniqueIdentifier;
                            Execute(new PutPurchaseInitialBoxRequest (guid))
                                .Subscribe(s => {
                                    LoadMain(true, s);
                                }, HandleException)
                            ;

                        }, HandleException);
            }
        }

        /// <summary>
        /// Publishes the starter flag and the box under Args keys for the next scene.
        /// </summary>
        private void LoadMain(bool isShowStarterLayout, InitialBoxEntity entity = null)
        {
            rootLayer.RenderProgressMessage(string.Empty);

            Args.BoolArgs.PutSafe("__mf_show_starter_alert_key", isShowStarterLayout);
            Args.ObjectArgs.PutSafe("__mf_starter_box_contents_key", entity);

            // Seeds the selected abilities from the starter box only when the box has abilities
            // and none are stored yet, so an existing selection is never overwritten.
            if (entity != null && entity.Abilities != null && !entity.Abilities.Abilities.IsNullOrEmpty() && Storage.CurrentAbilitiesIds.IsNullOrEmpty())
                Storage.CurrentAbilitiesIds = entity.Abilities.Abilities.Select(a => a.Id);

            Execute(new GetSelfRequest())
                .Subscribe(player => {

                        var c = Execute(new GetSelfCreaturesRequest ());
                        var t = Execute(new GetCreaturesTypesRequest ());

                        // Any positive Elo points mark the tutorial complete. This must happen
                        // before TryDownloadBundles reads Storage.TutorialComplete below.
                        if (player.EloRank.CurrentPoints > 0) {
                            Storage.TutorialComplete = true;
                        }

                        // Zip waits for both the creatures request and the types request to reply
                        // before it emits. If either one errors, nothing is emitted here, and the
                        // error goes to HandleException.
                        c.Zip(t, (cs, ts) => new { c = cs, t = ts })
                            .Subscribe(r => {

                                    var creatures = r.c.Creatures;
                                    // With exactly one creature it becomes the selection. With
                                    // zero or several creatures the stored selection is left as it
                                    // was.
                                    if (creatures.CountSafe() == 1) {
                                        var f = creatures.First();
                                        Storage.LastSelectedCreatureId = f.Id;
                                        Storage.LastSelectedCreatureTypeId = f.TypeId;
                                    }

                                    Args.ObjectArgs.PutSafe("__mf_creatures_entity_key", r.c);
                                    Args.ObjectArgs.PutSafe("__mf_cretures_types_key", r.t);
                                    Args.ObjectArgs.PutSafe("__mf_player_entity_key", player);

                                    // Bundles are downloaded only after all three responses are in
                                    // Args, because every path out of TryDownloadBundles ends by
                                    // opening the next scene.
                                    TryDownloadBundles(player.EloRank.Current.LeagueId, Storage.TutorialComplete);

                                }, HandleException);
                    }, HandleException);
        }

        /// <summary>
        /// For the tutorial battle it builds an AI queue request for the last selected creature and
        /// re-enters RunQueueMode on the main thread after EmptyQueryDelay. Otherwise it lowers
        /// background loading priority and loads the main scene, reporting progress to rootLayer.
        /// </summary>
        private void OpenMainSceneOrTutorial()
        {
            if (IsLaunchingWithBattle()) {
                EnqueueEntity entity = new EnqueueEntity { CreatureId = Storage.LastSelectedCreatureId, Type = QueueType.Ai, TutorialAiStep = 1 };

                Observable.Timer(EmptyQueryDelay).ObserveOnMainThread()
                    .Subscribe(r => {
                            RunQueueMode(entity);
                        });
            } else {
                Application.backgroundLoadingPriority = ThreadPriority.Low;
                HudStateController.LoadScene(typeof(MainBehaviour), new Progress<float>(rootLayer.Show99PercentIfSceneLoaded));
            }
        }

        private bool IsLaunchingWithBattle()
        {
            // The battle is launched only when neither tutorial step 15 nor the whole tutorial is
            // recorded as complete; either flag skips it.
            return !Storage.TutorialStepCompleted(15) && !Storage.TutorialComplete;
        }

        private void TryDownloadBundles(int currentLeagueId, bool isTutorialComplete)
        {
            // On Android and in the editor the included bundles are copied asynchronously, and the
            // next step waits for the copy to complete. A copy error is only logged with
            // Debug.LogWarning, and the next step is not reached. On other platforms
            // CopyIncludedBundles is called without waiting on any result.
            if (Util.RichUnity.isAndroid() || Util.RichUnity.IsAnyEditor()) {
                BundleDownloader.CopyIncludedBundlesAndroid ()
                    .Subscribe (unit => {
                            // Until the tutorial is complete, downloading extra bundles is skipped
                            // entirely.
                            if (!isTutorialComplete) {
                                OpenMainSceneOrTutorial ();
                            } else {
                                TryDownloadsBundleImpl (currentLeagueId);
                            }
                        }, Debug.LogWarning);
            } else {
                BundleDownloader.CopyIncludedBundles();

                if (!isTutorialComplete) {
                    OpenMainSceneOrTutorial();
                } else {
                    TryDownloadsBundleImpl(currentLeagueId);
                }
            }
        }

        private void TryDownloadsBundleImpl(int currentLeagueId)
        {
            BundleDownloader
                .GetBundlesToDownload(currentLeagueId)
                .Subscribe(freshBundles => {

                    bundlesToDownload = freshBundles;

                    // An empty set skips downloading and opens the next scene directly.
                    if (bundlesToDownload.Count == 0) {
                        //no bundles to download
                        OpenMainSceneOrTutorial();
                        return;
                    }

                    // On mobile data the user is asked first, shown the total size rounded up; for
                    // example, bundles of 2.3 and 1.5 MB show 4. The flow then resumes in
                    // OnAllowDownloadOverCarrier or OnDenyDownloadOverCarrier.
                    if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork) {
                        rootLayer.ShowDownloadViaCarrierDialog(Mathf.CeilToInt(bundlesToDownload.Sum(b => b.TotalMb)));
                        return;
                    }

                    // The next scene opens only after every download completes. Any error goes to
                    // HandleException instead.
                    DownloadAllBundles(bundlesToDownload)
                        .DoOnCompleted(OpenMainSceneOrTutorial)
                        .Subscribe(_ => { }, HandleException);
                }, HandleException);
        }

        /// <summary>
        /// Materializes the bundles once, so the progress tracking and the downloader work on the
        /// same list. Tracking stops only when the download sequence completes, not when it errors.
        /// </summary>
        private IObservable<AsyncOperation> DownloadAllBundles(IEnumerable<BundleDownloadModel> bundles)
        {
            List<BundleDownloadModel> list = bundles.ToList();
            rootLayer.StartTrackingBundles(list);
            return Observable.DoOnCompleted(
                BundleDownloader.DownloadOneByOne(list),
                () => { rootLayer.StopTrackingBundles(); });
        }

        private void HandleNotCompatibleException()
        {
            var message = Catalog.GetString("Your game client is out of date. Update your game.");
            rootLayer.RenderError(message, true, Catalog.GetString("Retry"));
        }

        /// <summary>
        /// Logs the error and shows the message produced by HttpException.DefaultMessage with a
        /// Retry button. What that button does depends on layerMode.
        /// </summary>
        private void HandleException(Exception ex)
        {
            Debug.LogWarning("HandleException::" + ex);
            string defaultMessage = HttpException.DefaultMessage (ex, Catalog);
            rootLayer.RenderError (defaultMessage, true, Catalog.GetString ("Retry"));
        }

        /// <summary>
        /// Each call waits QueueQueryDelay, then sends one query. HandlePassEntity calls back here
        /// on QueueEmpty, so at most one poll is pending at a time until the result changes or Stop
        /// sets the flag.
        /// </summary>
        private void QueryQueueLoop()
        {
            if (isForceQuitArena)
                return;

            Observable.Timer(QueueQueryDelay).ObserveOnMainThread()
                .Subscribe(r => {

                        Execute(new GetQueryRequest())
                            .Subscribe(HandlePassEntity, HandleException);

                    });
        }

        private void HandlePassEntity(PassEntity entity)
        {
            // A server error shows a Cancel button. Fight and AutomaticBattle load the arena,
            // QueueEmpty keeps polling, and Timeout shows an error. Any other result leaves the
            // screen unchanged.
            if (entity.Error != null) {

                rootLayer.RenderError(entity.Error.Message, true, Catalog.GetString("Cancel"));

            } else {
                switch (entity.Result) {
                    case QueueResultType.Fight:
                    case QueueResultType.AutomaticBattle:
                        LoadArena(entity);
                        break;
                    case QueueResultType.QueueEmpty:
                        QueryQueueLoop();
                        break;
                    case QueueResultType.Timeout:
                        rootLayer.RenderError(Catalog.GetString("Inner queue error."), true, Catalog.GetString("Cancel")); ;
                        break;
                }
            }
        }

        private void LoadArena(PassEntity entity)
        {
            if (isForceQuitArena)
                return;

            rootLayer.RenderProgressMessage (string.Empty);

            // Stores the arena id and battle tag before the scene change.
            Storage.ArenaId = entity.ArenaId;
            Storage.BattleTag = entity.BattleTag;

            bool arBattleOn = Storage.ArBattleOn;

            int leagueId = entity.LeagueRankId;

            // Replaces Args.ObjectArgs wholesale, so earlier object entries such as the creatures
            // and player entities are dropped here.
            Args.ObjectArgs = PreLoadArenaArgs(entity);
            Args.BoolArgs.PutSafe ("__mf_augmented_resources", arBattleOn);

            // An AR battle always uses league 0. Quality setting 1 is chosen for league 0 and
            // setting 0 for every other league.
            if (arBattleOn) {
                leagueId = 0;
            }

            SetQuality (leagueId == 0 ? 1 : 0);

            LoadArenaForLeague(leagueId, new Progress<float>(rootLayer.Show99PercentIfSceneLoaded));
        }

        private void LoadArenaForLeague(int leagueId, IProgress<float> loadingProgress)
        {
            rootLayer.RenderProgressMessage(string.Empty);

            // When no prefab exists for the league, it retries with league 1. The arena object is
            // kept across the scene load and handed to the arena scene through Args.
            Leagues.FetchArenaPrefabForLeagueId(leagueId).Subscribe(prefab => {
                if (prefab == null) {
                    LoadArenaForLeague(1, loadingProgress);
                    return;
                }

                var arena = Instantiate(prefab, Vector3.zero, Quaternion.identity);
                DontDestroyOnLoad(arena.gameObject);
                arena.name = "Arena";

                Args.ObjectArgs.PutSafe("__mf_arena_Object", arena);

                HudStateController.LoadScene(typeof(ArenaBehaviour), loadingProgress);
            });
        }

        /// <summary>
        /// Builds per-player ability and combo lists keyed by the player key. SkillRender instances
        /// are shared across all players through one dictionary keyed by ability TypeId or combo
        /// Current.Id, so each id is rendered once; the two kinds of id share that key space.
        /// </summary>
        private Dictionary<string, object> PreLoadArenaArgs(PassEntity entity)
        {
            var skillsResources = new Dictionary<int, SkillRender>();
            var abilitiesResources = new Dictionary<string, List<MetaAbility>>();
            var combosResources = new Dictionary<string, List<MetaCombo>>();

            foreach (var playerKvp in entity.Players) {
                var metaAbilities = new List<MetaAbility>();
                foreach (var abilityEntity in playerKvp.Value.Abilities.Abilities) {

                    if (! skillsResources.ContainsKey(abilityEntity.TypeId)) {
                        skillsResources.Add(abilityEntity.TypeId, SkillRender.NewInstance(abilityEntity));
                    }

                    var ma = new MetaAbility {
                        Spec = abilityEntity.Spec,
                        Render = skillsResources[abilityEntity.TypeId],
                        RarityId = abilityEntity.RarityId,
                        CurrentRank = abilityEntity.CurrentRank.Rank
                    };

                    metaAbilities.Add(ma);
                }

                var metaCombos = new List<MetaCombo>();

                // Every combo takes the player's collection rank, defaulting to 1 when the player
                // has none.
                var collectionRank = 1;

                if (playerKvp.Value.Player.CollectionRank != null)
                    collectionRank = playerKvp.Value.Player.CollectionRank.Current.RankId;

                foreach (var comboSpecEntity in playerKvp.Value.Abilities.ComboSpecs.SpecValues) {

                    if (! skillsResources.ContainsKey(comboSpecEntity.Current.Id)) {
                        skillsResources.Add(comboSpecEntity.Current.Id, SkillRender.NewInstance(comboSpecEntity));
                    }

                    var mc = new MetaCombo {
                        Spec = comboSpecEntity,
                        Render = skillsResources[comboSpecEntity.Current.Id],
                        CurrentRank = collectionRank
                    };

                    metaCombos.Add(mc);
                }

                abilitiesResources.Add(playerKvp.Key, metaAbilities);
                combosResources.Add(playerKvp.Key, metaCombos);
            }

            return new Dictionary<string, object> {
                { "__mf_queue_pass", entity },
                { "__mf_abilities_resources", abilitiesResources },
                { "__mf_combos_resources", combosResources }
            };
        }

        public void OnDeveloperSettingsButtonClick()
        {
            // The settings scene opens on the seventh press and again on each later press, until
            // StartLoading resets the counter.
            developerButtonClicks++;

            if (DeveloperSettingsUnlockCount <= developerButtonClicks)
                HudStateController.LoadScene(typeof(SettingsBehaviour));
        }

        public void OnActionButtonClick()
        {
            switch (layerMode) {
                case LayerMode.StartUp:
                    StartLoading();
                    break;
                default:
                    if (layerMode == LayerMode.Queue) {
                        rootLayer.RenderProgressMessage(Catalog.GetString("Cancelling..."));

                        // Returns to the main scene whether the dequeue succeeds or fails. Only a
                        // successful dequeue is tracked.
                        BaseBehaviour.ExecuteRaw(new TelsaFen.MeldaVel.Client.Net.Http.PutDequeueRequest())
                            .Subscribe(r => {
                                AnalyticsWrapper.TrackDequeue();
                                HudStateController.LoadScene(typeof(MainBehaviour));
                            }, ex => {//If cant dequeue
                                HudStateController.LoadScene(typeof(MainBehaviour));
                            });
                    } else {
                        HudStateController.LoadScene(typeof(MainBehaviour));
                    }
                    break;
            }
        }

        public void OnAllowDownloadOverCarrier()
        {
            rootLayer.HideDownloadViaCarrierDialog();
            // Downloads the set saved before the dialog was shown, then opens the next scene.
            DownloadAllBundles(bundlesToDownload)
                .DoOnCompleted(OpenMainSceneOrTutorial)
                .Subscribe(_ => { }, HandleException);
        }

        public void OnDenyDownloadOverCarrier()
        {
            rootLayer.HideDownloadViaCarrierDialog();
            // Skips the downloads and continues with whatever bundles are already present.
            OpenMainSceneOrTutorial();
        }

        private enum LayerMode
        {
            StartUp,
            Queue
        }

    }
}
