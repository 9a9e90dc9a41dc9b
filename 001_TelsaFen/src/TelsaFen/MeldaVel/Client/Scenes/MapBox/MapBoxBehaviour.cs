/*
 * Drives the map scene: it tracks the player's GPS position, keeps map tiles, markers and nearby
 * players current, animates the player's creature, and routes taps and drags to marker interaction
 * and camera rotation. Awake builds the controllers and panels once, OnEnable subscribes to their
 * events and starts GPS, and OnDisable removes the same subscriptions and stops it. The first
 * GPS-enabled event after each enable builds the MapConfig, and Update does nothing until that has
 * happened. The player model and creature instance are shared state filled in by RefreshPlayer and
 * read through lambdas by the other controllers.
 */
namespace TelsaFen.MeldaVel.Client.Scenes.MapBox
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Arena;
    using Assets.Sources.Scenes.MapBox;
    using Assets.Sources.Util;
    using JetBrains.Annotations;
    using Map.Views;
    using MapBox.Views;
    using Models;
    using Net.Http;
    using Protocol.Markers;
    using Protocol.Players;
    using Client.Settings;
    using Tutorial;
    using UI.Components;
    using UniRx;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.Serialization;
    using UnityEngine.UI;
    using Util;
    using Debug = UnityEngine.Debug;

    public sealed class MapBoxBehaviour : BaseBehaviour
    {
        public const float LocationAccuracy = 4;

        /// <summary>
        /// Passed to MapMarkersController in Awake as its update distance.
        /// </summary>
        public const float UpdateDistanceInMeters = 6;

        public const float MarkerRadius = 512;
        public const string PlayerArgsKey = "__mf_map_current_player_key";
        public const string ForceLocationKey = "__mf_is_force_minsk_location";

        [Header("PREFABS")] [SerializeField]
        private MapMarkerView markerPrefab;

        [SerializeField]
        private GameObject tutorialPinpointPrefab;

        [SerializeField]
        private MapPlayerView playerPrefab;

        [Header("REFERENCES")]
        [SerializeField]
        private Transform markerRoot;

        [FormerlySerializedAs("mapController")]
        [SerializeField]
        private TileController tileController;

        [SerializeField]
        private TutorialLayerBehaviour tutorialLayout;

        [SerializeField]
        private Transform playerPositionRoot;

        [SerializeField]
        private Transform playerRotationRoot;

        [FormerlySerializedAs("margersDetector"), SerializeField]
        private Detector markersDetector;

        [SerializeField]
        private GameObject scanObject;

        [SerializeField]
        private GameObject cameraMount;

        [Header("UI CONTROLS")]
        [SerializeField]
        private RichToggle visibilityToggle;

        [SerializeField]
        private EnergyView energyView;

        [SerializeField]
        private Image gpsModeIndicator;

        [SerializeField]
        private Button backButton;

        [SerializeField]
        private Button adsButton;

        [SerializeField]
        private GameObject notificationButton;

        [Header("PANELS")]
        [SerializeField]
        private NoEnergyLayerBehaviour noEnergyPopUp;

        [SerializeField]
        private ClaimPanel claimPanel;

        [SerializeField]
        private MissionStartPanel missionStartPanel;

        [SerializeField]
        private PlayerMarkerBehaviour playerPanel;

        [SerializeField]
        private MissionProgressPanel missionFinishPopup;

        [SerializeField]
        private Sources.Scenes.Main.PermissionsLayerBehaviour cameraPermissionLayer;
        [FormerlySerializedAs("messagePopup")]
        [SerializeField]
        private Inbox.MessageLayerBehaviour messagePanel;
        private MapMarkersController markerController;

        private GpsController gpsController;

        private EnergyController energyController;

        private SmoothMovementCalculator movementCalculator;

        private MapObjectInteractionController objectInteraction;

        private DragInputController dragInputController;

        /// <summary>
        /// Creature instance shown under the player's rotation root; null until its prefab has
        /// loaded, and replaced by RefreshPlayer when the stored creature type changes.
        /// </summary>
        private CharacterPrefabBehaviour me;

        /// <summary>
        /// Latest player data from the server; null until the first RefreshPlayer completes, which
        /// is why the factories and the interaction controller read it through lambdas instead of
        /// receiving it in Awake.
        /// </summary>
        private PlayerEntity playerModel;

        private DragShiftCalculator cameraShiftCalculator;

        /// <summary>
        /// Stays null until the first GPS-enabled event; Update checks it to know whether a map
        /// origin exists yet.
        /// </summary>
        private MapConfig mapConfig;

        private PanelController panels;
        private UTNotifications.Manager pushNotificationManager;

        private void Awake()
        {
            Initialize();
            energyView.SetNoData();

            energyController = new EnergyController(energyView.SetValue, 1);
            IGpsWrapper gpsWrapper = new DiscoveryGpsWrapper();
            gpsController = new GpsController(gpsWrapper, 0.25f);
            gpsController.StatusChanged += SetStatusIndicatorColor;
            // Each factory and controller gets () => playerModel rather than playerModel, because
            // the field is still null here and is replaced each time RefreshPlayer completes.
            var markerFactory = new MapMarkerViewFactory(markerPrefab,
                                                         tutorialPinpointPrefab,
                                                         () => playerModel,
                                                         markerRoot,
                                                         markersDetector,
                                                         tileController.Settings.Zoom);
            var playerFactory = new MapPlayerViewFactory(playerPrefab,
                                                         markerRoot,
                                                         tileController.Settings.Zoom);
            markerController = new MapMarkersController(markerFactory, playerFactory, gpsController, UpdateDistanceInMeters, () => playerModel);

            movementCalculator = new SmoothMovementCalculator(4);

            // Built with OnScreenTap and OnScreenDrag as its callbacks; LateUpdate feeds it the
            // mouse state every frame.
            dragInputController = new DragInputController(5, OnScreenTap, OnScreenDrag);
            panels = new PanelController();
            panels.UsePanel(noEnergyPopUp);
            panels.UsePanel(missionFinishPopup);
            panels.UsePanel(messagePanel);
            panels.UsePanel(claimPanel);
            panels.UsePanel(missionStartPanel);
            panels.UsePanel(playerPanel);
            panels.UsePanel(tutorialLayout);
            panels.UsePanel(cameraPermissionLayer);
            // Every panel is registered first and then all are hidden, so the scene starts with
            // none shown and panels can later be activated by type.
            panels.HideAll();
            objectInteraction = new MapObjectInteractionController(markersDetector,
                                                                   panels,
                                                                   energyController,
                                                                   markerController,
                                                                   Storage,
                                                                   () => playerModel,
                                                                   RefreshPlayer);

            // The ads button is only activated when Defines.IsDebug() or
            // Urls.IsPtrEnabled(Storage) holds; otherwise it keeps its state from the scene.
            if (Defines.IsDebug() || Urls.IsPtrEnabled(Storage))
            {
                GameObjects.Active(adsButton.gameObject);
            }
        }

        private void OnEnable()
        {
            // Fetches the player without waiting; the result later fills playerModel, the energy
            // timer and the creature.
            RefreshPlayer().FireAndForget();
            // OnMapLoadingFinished removes itself on its first call, so tile-loading completion is
            // handled once per enable.
            tileController.AllRequestedTilesLoaded += OnMapLoadingFinished;

            visibilityToggle.Init(Storage.VisibleOnMap);

            markerController.MapPlayerPressed += OnPlayerPressed;
            markerController.MapMarkerPressed += OnMarkerPressed;
            // CreateMapOnce is added ahead of OnGpsEnable and removes itself after its first call,
            // so each enable builds the map from the first location reported once GPS is enabled.
            gpsController.GpsEnabled += CreateMapOnce;
            gpsController.PlayerMoves += MovePlayer;
            gpsController.GpsEnabled += OnGpsEnable;
            gpsController.GpsDisabled += OnGpsDisable;
            gpsController.Start();

            // The push manager is only fetched once the tutorial is complete; before that the
            // field stays null and no notification handler is attached, and once set it stays set
            // across later enables.
            if (Storage.TutorialComplete)
            {
                pushNotificationManager = UTNotifications.Manager.Instance;
                pushNotificationManager.Initialize(true, 0, false);
            }

            if (null != pushNotificationManager)
            {
                pushNotificationManager.OnNotificationsReceived += OnNotificationReceived;
            }

            // The inbox button stays hidden until OnNotificationReceived reveals it.
            notificationButton.SetActive(false);
        }

        private void OnMapLoadingFinished()
        {
            tileController.AllRequestedTilesLoaded -= OnMapLoadingFinished;
            // Waits one frame, hides the pending screen, sets up the tutorial with its pointer
            // hidden, then waits another frame before deciding whether to show the pointer.
            StartCoroutine(RichCoroutine.OnNextFrame(() =>
            {
                HudStateController.HidePendingScreen(() =>
                {
                    InitializeTutorialLayer();
                    tutorialLayout.HidePointer();
                    StartCoroutine(RichCoroutine.OnNextFrame(ShowTutorialPointerIfNeeded));
                });
            }));
        }

        private void CreateMapOnce()
        {
            gpsController.GpsEnabled -= CreateMapOnce;
            CreateMap(gpsController.Location);
        }

        private void CreateMap(Mapbox.GeoCoordinate origin)
        {
            // The origin fixes the reference tile; the resulting WorldScaleFactor sizes the
            // detector radius here and the scan object in Update, e.g. a factor of 0.2 gives a
            // detector radius of 50 × 0.2 = 10.
            mapConfig = new MapConfig(origin, tileController.Settings.Zoom, tileController.Settings.TileSize);
            cameraShiftCalculator = new DragShiftCalculator(180);
            markersDetector.SetRadius(50 * mapConfig.WorldScaleFactor);
        }

        private void OnGpsEnable()
        {
            // Before the tutorial is done only the tutorial chest is placed at the current
            // location; afterwards the markers are refreshed instead.
            if (!Storage.TutorialComplete)
            {
                markerController.CreateTutorialChest(gpsController.Location, Storage);
            }
            else
            {
                markerController.RefreshMarkers(true);
            }

            // Jumps the smoothed position straight to the GPS location so the player doesn't glide
            // there from an earlier position.
            movementCalculator.TeleporToPosition(gpsController.Location.AsUnityPosition());
        }

        private void OnGpsDisable()
        {
        }

        [UsedImplicitly]
        private void OnDisable()
        {
            if (null != pushNotificationManager)
            {
                pushNotificationManager.OnNotificationsReceived -= OnNotificationReceived;
            }

            // Ends any drag in progress at the current mouse position so a press begun in this
            // scene isn't left open.
            dragInputController.EndDrag(Input.mousePosition);

            // Mirrors the subscriptions made in OnEnable so a disabled map reacts to no GPS or
            // marker events.
            markerController.MapPlayerPressed -= OnPlayerPressed;
            markerController.MapMarkerPressed -= OnMarkerPressed;
            gpsController.GpsEnabled -= CreateMapOnce;
            gpsController.PlayerMoves -= MovePlayer;
            gpsController.GpsEnabled -= OnGpsEnable;
            gpsController.GpsDisabled -= OnGpsDisable;
            energyController.StopRenderingEnergy();

            Debug.Log("!!! GPS STOPPED - LEFT MAP");
            gpsController.Stop();
        }

        [UsedImplicitly]
        private void OnApplicationFocus(bool becameFocused)
        {
            if (becameFocused)
            {
                // GPS only restarts while the behaviour is active and enabled, since OnDisable has
                // already stopped it and detached the handlers.
                if (isActiveAndEnabled) gpsController.Start();
            }
            else
            {
                Debug.Log("!!! GPS STOPPED - UNFOCUS");
                gpsController.Stop();
            }
        }

        private void SetStatusIndicatorColor(LocationServiceStatus currentStatus)
        {
            Color color;
            // Maps each location service status to an indicator color; any other value shows
            // magenta.
            switch (currentStatus)
            {
                case LocationServiceStatus.Stopped:
                    color = Color.grey;
                    break;
                case LocationServiceStatus.Initializing:
                    color = Color.yellow;
                    break;
                case LocationServiceStatus.Running:
                    color = Color.green;
                    break;
                case LocationServiceStatus.Failed:
                    color = Color.red;
                    break;
                default:
                    color = Color.magenta;
                    break;
            }

            gpsModeIndicator.color = color;
        }

        /// <summary>
        /// Requests the current player and, on success, stores it, restarts the energy display and
        /// makes the creature match Storage.LastSelectedCreatureTypeId: an instance whose name
        /// differs from that id's string is destroyed, and a missing one is fetched and
        /// instantiated under the rotation root. The prefab loads asynchronously, so me can still
        /// be null after the returned observable emits.
        /// </summary>
        private IObservable<PlayerEntity> RefreshPlayer()
        {
            return Execute(new GetSelfRequest(), true)
                .ContinueWith((PlayerEntity p) =>
                {
                    playerModel = p;
                    energyController.ShowEnergyAndStartTimer(playerModel);
                    if (me != null)
                    {
                        if (me.name != Storage.LastSelectedCreatureTypeId.ToString())
                        {
                            Destroy(me.gameObject);
                            me = null;
                        }
                    }
                    if (me == null)
                        Creatures.FetchCreaturePrefab(Storage.LastSelectedCreatureTypeId)
                            .Subscribe(r =>
                            {
                                me = Instantiate(r, Vector3.zero, Quaternion.identity);
                                me.transform.SetParent(playerRotationRoot, false);
                                me.InitForMap();
                            });
                    return Observable.Return(p);
                });
        }

        private void MovePlayer(MovementData data)
        {
            // Tiles follow the GPS location even during the tutorial; smoothed movement and the
            // marker and player refresh only start once it is complete.
            tileController.UpdateTiles(gpsController.Location);
            if (!Storage.TutorialComplete)
            {
                return;
            }

            movementCalculator.SetMovementData(data, playerPositionRoot.localPosition);

            markerController.RefreshMarkers(false);
            markerController.RefreshPlayers();
        }

        private void OnNotificationReceived(IList<UTNotifications.ReceivedNotification> notifications)
        {
            // Plays one sound per notification: the battle sound when the type key matches the
            // battle message type, otherwise the default sound, also when the key is absent.
            foreach (var notification in notifications)
            {
                IDictionary<string, string> customData = notification.userData;
                if (customData.ContainsKey(Notifies.TypeKey))
                {
                    string typeString = customData[Notifies.TypeKey];
                    bool isBattle = typeString == Notifies.FetchMessageType(PlayerMessageType.BattleType);
                    string soundName = isBattle ? "BattleNotifySoundPrefab" : "NotifySoundPrefab";
                    AudioPlayer.Instance.PlayPreloaded(soundName);
                }
                else
                {
                    AudioPlayer.Instance.PlayPreloaded("NotifySoundPrefab");
                }
            }
            // Set after the loop, so even an empty list reveals the inbox button.
            notificationButton.SetActive(true);
        }

        private void InitializeTutorialLayer()
        {
            if (!Storage.TutorialComplete)
            {
                panels.Activate<TutorialLayerBehaviour>();
                tutorialLayout.InitializeRootSteps(TutorialScenarios.MapTutorialSteps());
                tutorialLayout.Render();
            }
        }

        private void ShowTutorialPointerIfNeeded()
        {
            // The back-button pointer is shown only while step 22 is done and step 23 isn't;
            // CompleteMapStep2IfNeeded closes that same window when SwitchToMain runs.
            bool stepTwoDone = Storage.TutorialStepCompleted(22);
            bool stepThreeDone = Storage.TutorialStepCompleted(23);
            if (stepTwoDone && !stepThreeDone)
            {
                Debug.Log("RENDERING FINGER");
                tutorialLayout.RenderPointer(23, new PointerTargetEntity(23, backButton.gameObject, false, true));
            }
        }

        private void OnPlayerPressed(MapPlayerView view, PlayerMarkerEntity model)
        {
            // Passes a lambda so the interaction reads playerModel when it needs it, even after
            // RefreshPlayer has replaced it.
            objectInteraction.Interact(() => playerModel, view, model);
        }

        private void OnMarkerPressed(MapMarkerView view, MarkerEntity model)
        {
            objectInteraction.Interact(() => playerModel, view, model);
        }

        private void Update()
        {
            // Nothing is positioned until the first GPS-enabled event has built the map config.
            if (mapConfig == null)
                return;

            // Scale is four times the scan radius in world units; e.g. radius 10 with
            // WorldScaleFactor 0.5 gives 10 × 2 × 0.5 × 2 = 20.
            scanObject.transform.localScale = Vector3.one * markerController.ScanRadius * 2 * mapConfig.WorldScaleFactor * 2;

            // The calculator advances by Unix seconds and the GPS heading; its position moves the
            // position root, its smoothed heading turns only the rotation root around Y, and its
            // average speed goes to the creature once that has loaded.
            movementCalculator.Update(RichTime.UnixTimeSeconds(), gpsController.Heading);
            playerPositionRoot.transform.localPosition = movementCalculator.Position;
            playerRotationRoot.transform.localRotation = Quaternion.Euler(0, movementCalculator.SmoothedHeading, 0);
            if (me)
                me.SetMapMovementSpeed(movementCalculator.AvgSpeed);
        }

        private void LateUpdate()
        {
            // Forwards mouse button 0 press and release positions to the drag controller before
            // its per-frame LateUpdate.
            if (Input.GetMouseButtonDown(0))
            {
                dragInputController.BeginDrag(Input.mousePosition);
            }

            if (Input.GetMouseButtonUp(0))
            {
                dragInputController.EndDrag(Input.mousePosition);
            }

            dragInputController.LateUpdate();
        }

        private void OnScreenTap(Vector3 screenPointAt)
        {
            EventSystem eventSystem = EventSystem.current;
            // The ray is only cast when an event system exists and the pointer isn't over a UI
            // object, so taps on buttons don't also reach markers.
            bool isPointerOverUIGameObject = eventSystem != null && !eventSystem.IsPointerOverGameObject();

            if (isPointerOverUIGameObject)
            {
                var ray = Camera.main.ScreenPointToRay(screenPointAt);
                markerController.ProcessClick(ray);
            }
        }

        private void OnScreenDrag(Vector3 from, Vector3 to)
        {
            Vector3 mountLocalPosition = cameraMount.transform.localPosition;
            // Rotates the camera mount, not the camera, by a delta computed from the mount's
            // position and the drag's start and end points.
            cameraMount.transform.localRotation *= cameraShiftCalculator.CalculateSwipeDeltaRotation(mountLocalPosition, from, to);
        }

        private void CompleteMapStep2IfNeeded()
        {
            // If player just switched from baalle scene & materialized first tutorial inside newly LOADED map
            // and did not press back button left pointer is still shown
            // We assume that now it is time to stop show pointer and change layout to "no pointer" mode
            if (!Storage.TutorialComplete
                && Storage.TutorialStepCompleted(22)
                && !Storage.TutorialStepCompleted(23))
            {
                // Completing step 23 here keeps ShowTutorialPointerIfNeeded from showing the
                // pointer again on the next map visit.
                Storage.CompleteTutorialStep(23);
                tutorialLayout.HideLayerNoDelay();
                tutorialLayout.HidePointer();
            }
        }

        #region UI

        public void OnPlayerVisibilityToggle(bool becameEnabled)
        {
            // Forwards the toggle state to the GPS controller; the toggle's starting value came
            // from Storage.VisibleOnMap in OnEnable.
            gpsController.SetVisibleToOthers(becameEnabled);
        }

        public void OnNotificationClicked()
        {
            HudStateController.LoadScene(typeof(Inbox.InboxBehaviour), null, null, false);
        }

        public void SwitchToMain()
        {
            // Runs before the scene load so the tutorial step is recorded as the map is left.
            CompleteMapStep2IfNeeded();
            HudStateController.LoadScene(typeof(Main.MainBehaviour), null, null, false);
        }

        #endregion
    }
}
