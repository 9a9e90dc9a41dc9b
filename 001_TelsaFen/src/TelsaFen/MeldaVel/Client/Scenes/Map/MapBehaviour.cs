/*
 * Drives a location-based map scene: device fixes from Discovery move the player marker, are
 * posted to the server and trigger refreshes of nearby players and chest markers, while a
 * once-per-second timer repeats that refresh with the last known position. The map follows the
 * device smoothly until the user drags it, then glides back inside an allowed window and
 * re-enables following after a delay. Tapping a chest marker leads through energy checks, a
 * camera-permission prompt and an AR or non-AR open step to an apply request whose reward is shown
 * before the map is restored. A local tutorial chest stands in for server markers until certain
 * tutorial steps are stored as complete, and rewarded-video callbacks refill energy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using JetBrains.Annotations;

using UniRx;
using NGettext;

using AppodealAds.Unity.Common;

using TelsaFen.Discovery;

using UTNotifications;

using TelsaFen.MeldaVel.Protocol;
using TelsaFen.MeldaVel.Protocol.Queue;
using TelsaFen.MeldaVel.Protocol.Players;
using TelsaFen.MeldaVel.Protocol.Markers;
using TelsaFen.MeldaVel.Protocol.Meta;
using TelsaFen.MeldaVel.Protocol.Purchases;

using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Client.Models;
using TelsaFen.MeldaVel.Client.Native;
using TelsaFen.MeldaVel.Client.Scenes.Map.Views;
using TelsaFen.MeldaVel.Client.Scenes.Map.Models;

using TelsaFen.MeldaVel.Client.Net.Http;

using TelsaFen.MeldaVel.Client.Services.Analytics;

using TelsaFen.MeldaVel.Client.Assets.Sources.Util;
using TelsaFen.MeldaVel.Client.Settings;
using TelsaFen.MeldaVel.Client.Sources.Scenes.Main;
using TelsaFen.MeldaVel.Client.Sources.Util;

using TelsaFen.MeldaVel.Client.Scenes;
using TelsaFen.MeldaVel.Client.Scenes.Tutorial;

namespace TelsaFen.MeldaVel.Client.Scenes.Map
{
    /// <summary>
    /// Scene controller that owns the map camera, location updates, marker and player rendering,
    /// chest opening and the rewarded-ad listener; subscriptions made in Awake and Start persist,
    /// while event hooks and the player timer are tied to OnEnable/OnDisable.
    /// </summary>
    public class MapBehaviour : BaseBehaviour, IRewardedVideoAdListener
    {
        /// <summary>
        /// Orders OnlineMaps markers by ascending layer value; it is installed on the tile set
        /// control in OnInnerStart so markers are sorted by layer.
        /// </summary>
        public class MarkerComparer : IComparer<OnlineMapsMarker>
        {
            /// <summary>
            /// Returns -1, 1 or 0 purely from the two layer values, so markers on the same layer
            /// compare equal and keep no defined relative order.
            /// </summary>
            public int Compare(OnlineMapsMarker m1, OnlineMapsMarker m2)
            {
                if (m1.layer < m2.layer)
                {
                    return -1;
                }
                
                if (m1.layer > m2.layer)
                {
                    return 1;
                }
                
                return 0;
            }
        }

        // Constants
        public const string PlayerArgsKey = "__mf_map_current_player_key";

        /// <summary>
        /// Multiplier on Time.deltaTime for the per-frame LerpAngle of the displayed compass value.
        /// </summary>
        private const float CameraRotationSpeed = 5f;

        /// <summary>
        /// Period of the timer started in OnEnable that re-runs OnLocationChanged with the last
        /// known position.
        /// </summary>
        private static readonly TimeSpan PlayersUpdateInterval = TimeSpan.FromSeconds(1);
        
        /// <summary>
        /// Minimum seconds between compass samples in Update; samples are taken only once more than
        /// this has passed.
        /// </summary>
        private const float CompassUpdateRate = 0.2f;
        /// <summary>
        /// Minimum seconds between repeated vibrations while a chest is in range and vibration is
        /// enabled.
        /// </summary>
        private const float VibrationRate = 2f;
        
        /// <summary>
        /// Seconds passed to Invoke before EnableFollowMode turns following back on after the
        /// device position leaves the screen.
        /// </summary>
        private const float FollowDelay = 64f;

        /// <summary>
        /// Radius sent with both the marker and the nearby-player requests.
        /// </summary>
        private const int DefaultRadius = 512;
        
        /// <summary>
        /// Threshold compared with OnlineMapsUtils.DistanceBetweenPointsD between the current
        /// position and the last marker fetch position; a move at or beyond it triggers a new
        /// marker fetch.
        /// </summary>
        private const double MarkersUpdateKmDiff = 0.01f;

        /// <summary>
        /// Uuid given to the locally built tutorial chest; OnOpenChestEvent and OnApplyRequestSafe
        /// branch on it to use tutorial requests instead of the server marker path.
        /// </summary>
        private const string TutorialChestId = "local-uuid";
        /// <summary>
        /// Stored as ExpiresAtMinutes on the tutorial box definition.
        /// </summary>
        private const int TutorialExpiresFlag = -1;
        
        /// <summary>
        /// Intervals, in the units Discovery.Settings expects, passed together with the value 100
        /// when location updates are started.
        /// </summary>
        private const int LocationUpdateInterval = 1500;
        private const int FastLocationUpdateInterval = 1000;

        /// <summary>
        /// Number of extra apply attempts allowed after a failed server-chest apply; the counter
        /// currentOpenChestRetries is compared against it.
        /// </summary>
        private const int MaxOpenChestRetries = 3;

        private const AndroidPermissions.Permissions AllowCamera = AndroidPermissions.Permissions.CAMERA;
        
        [SerializeField]
        private float inertia = 5.0f;
        
        [SerializeField]
        private float allowRange = 1.0f;
        
        #region Inspector
        
        [SerializeField]
        private MapLayerBehaviour layer;
        
        [SerializeField]
        private UnityEngine.Camera mapCamera;

        [SerializeField]
        private PlayerMarkerBehaviour playerMarkerLayer;

        [SerializeField]
        private AugmentedBehaviour augmentedBehaviour;
        
        [SerializeField]
        private Purchases.RewardLayerBehaviour rewardBehaviour;
        
        [SerializeField]
        private TutorialLayerBehaviour tutorialLayerBehaviour;
        
        [SerializeField]
        private GameObject pulsePrefab;
        
        [SerializeField]
        private GameObject pulseActivePrefab;
        
        [SerializeField]
        private GameObject playerPulsePrefab;
        
        [SerializeField]
        private GameObject playerPulseActivePrefab;
        
        [SerializeField]
        private Animator backButton;
        
        [SerializeField]
        private Button adsButton;
        
        #endregion

        /// <summary>
        /// Player passed in through Args under PlayerArgsKey; its Id is compared with marker
        /// claimers and passed to layer.CreateOrUpdate when markers are rendered.
        /// </summary>
        private PlayerEntity currentPlayer;
        
        private OnlineMaps api;
        
        /// <summary>
        /// Last device position with x as longitude and y as latitude; Vector2.zero means no fix
        /// has arrived yet, which the player timer checks before refreshing.
        /// </summary>
        private Vector2 currentLngLat = Vector2.zero;

        /// <summary>
        /// Target the map glides back to after a drag ends outside the allowed window; also reset
        /// when centering on the device.
        /// </summary>
        private Vector2 lastAlowedLngLat = Vector2.zero;

        /// <summary>
        /// Position of the last server marker fetch; it is only written on the non-tutorial path of
        /// FetchMarkers, so it stays zero while the tutorial chest path is taken.
        /// </summary>
        private Vector2 lastMarkersUpdateLngLat = Vector2.zero;

        /// <summary>
        /// When true and following is off, Update leaves the map where the user put it; set by
        /// press and drag, cleared only when a release lands out of bounds.
        /// </summary>
        private bool dontLerp = true;

        /// <summary>
        /// True while the AR chest view is active; in-range, out-of-range and map-object open
        /// events are ignored meanwhile.
        /// </summary>
        private bool augmentedEnabled = false;

        private bool vibrationEnabled = false;

        private float lastVibrateTime = 0;

        private float lastCompassUpdateTime = 0;

        /// <summary>
        /// Chest markers currently reported in range, kept unique by Uuid; opening a chest removes
        /// its entry.
        /// </summary>
        private List<MapLayerBehaviour.MarkerHolder> objectsInRange 
            = new List<MapLayerBehaviour.MarkerHolder>();

        /// <summary>
        /// Chest being opened; null when a chest was opened from outside range without a claimer,
        /// in which case OnRankedRewardOpen only recenters the map.
        /// </summary>
        private MapLayerBehaviour.MarkerHolder currentRewardMarker = null;

        private IDisposable playersUpdateTrigger;
        
        /// <summary>
        /// Player picked from the map, read by OnPlayerMarkerBattleClick to build the private
        /// battle request.
        /// </summary>
        private PlayerMarkerEntity selectedPlayerEntity;

        /// <summary>
        /// Smooths raw compass headings; constructed with 0.75 and fed one sample per
        /// CompassUpdateRate.
        /// </summary>
        private readonly SmoothCompass smoothCompass = new SmoothCompass(0.75f);

        private GameObject currentAlert;

        private float currentCompass;
        
        private float lerpedCompass;
        
        /// <summary>
        /// Marker-fetch subscriptions collected by FetchMarkers and disposed and cleared in
        /// OnDisable.
        /// </summary>
        private readonly List<IDisposable> subscriptions = new List<IDisposable>();

        /// <summary>
        /// Guards against showing a second rewarded video while one is up; reset in
        /// onRewardedVideoClosed.
        /// </summary>
        private bool isAdsShowing;
        
        /// <summary>
        /// False until the first location change centers the map on the device; reset on each
        /// OnInnerStart run.
        /// </summary>
        private bool isFirstCenterOnSelf;

        /// <summary>
        /// When true, Update lerps the map toward the device position every frame; cleared by
        /// dragging and restored by the delayed EnableFollowMode.
        /// </summary>
        private bool isReadyToFollowPosition = true;

        private int currentOpenChestRetries;

        /// <summary>
        /// Blocks new apply requests while one is in flight, so repeated taps send only one
        /// request.
        /// </summary>
        private bool isApplyRequestLockEnabled;
        
        /// <summary>
        /// Lets OnInnerStart run once per enable cycle even though both OnEnable and Start call it;
        /// OnDisable clears it.
        /// </summary>
        private bool isOnInnerStartExecuted;

        /// <summary>
        /// Claim attempt that was interrupted by the no-energy layer, so it can be reopened on
        /// close or retried after an energy refill.
        /// </summary>
        private RankedRewardLayerBehaviour.InnerMarkerDef tryClaimMarker;

        /// <summary>
        /// Box entity from the last OnRankedRewardOpen, replayed after the camera permission dialog
        /// resolves.
        /// </summary>
        private BoxDefEntity lastRankedRewardOpen;

        /// <summary>
        /// Only assigned in Awake when the tutorial is complete, so notification hooks in
        /// OnEnable/OnDisable are skipped otherwise.
        /// </summary>
        private Manager pushNotificationManager;
        
        #region MonoBehaviour
        
        [UsedImplicitly]
        private void Awake()
        {
            // Initialize comes from the base class and runs before any subscription below is made.
            Initialize();

            if (Storage.TutorialComplete)
            {
                pushNotificationManager = UTNotifications.Manager.Instance;
			
                pushNotificationManager.Initialize (true, 0, false);		
            }
            
            // Replaces the list built by the field initializer, starting Awake with an empty
            // in-range list.
            objectsInRange = new List<MapLayerBehaviour.MarkerHolder>();

            // The AR open signal carries no marker, so OnChestOpenClick falls back to
            // currentRewardMarker for the uuid.
            augmentedBehaviour.OpenReceiver.Subscribe(
                unit => OnChestOpenClick(null)
            );
            
            playerMarkerLayer.MessageReceiver.Subscribe(OnPlayerMarkerMessageClick);
            
            playerMarkerLayer.BattleReceiver.Subscribe(OnPlayerMarkerBattleClick);
            
            playerMarkerLayer.CancelReceiver.Subscribe(OnPlayerMarkerCancelClick);
            
            layer.NoEnergyLayer.CloseReceiver.Subscribe(
                OnNoEnergyLayerClose
            );
            
            layer.NoEnergyLayer.RefreshReceiver.Subscribe(
                OnNoEnergyLayerRefresh
            );
            
            layer.NoEnergyLayer.AdsReceiver.Subscribe(
                OnNoEnergyLayerAds
            );
            
            layer.RankedRewardLayer.CloseReceiver.Subscribe(
                OnRankedRewardClose
            );
            
            layer.RankedRewardLayer.OpenRewardReceiver.Subscribe(entity =>
            {
                OnRankedRewardOpen(entity);
            });
            
            layer.RankedRewardLayer.ClaimReceiver.Subscribe(entity =>
            {
                OnRankedRewardClaim(entity);
            });
            
            layer.RankedRewardLayer.OpenClaimReceiver.Subscribe(entity =>
            {
                OnRankedRewardOpenClaim(entity);
            });
            
            layer.RankedRewardLayer.InstantClaimReceiver.Subscribe(entity =>
            {
                OnRankedRewardInstantClaim(entity);
            });
            
            layer.RankedRewardLayer.ClaimNoEnergyReceiver.Subscribe(OnClaimNoEnergyClick);
            
            layer.RankedRewardLayer.ClaimNoResource2Receiver.Subscribe(OnRankedRewardNoResource2Click);
            
            // Resolving the camera permission dialog resumes the chest-open flow through
            // OnCameraPermissionsLayerResult.
            layer.CameraPermissionsLayerBehaviour.OnResultsSubject.Subscribe(OnCameraPermissionsLayerResult);
        }

        [UsedImplicitly]
        private void OnEnable()
        {
            // SetQuality is not shown here; this scene sets 1 on enable and 0 before leaving via
            // the menu or the battle.
            SetQuality(1);
            
            Input.compass.enabled = true;

            if (Defines.IsDebug())
            {
                GameObjects.Active (adsButton.gameObject);
            }

            // Location polling settings; updates are only started and handlers only attached when
            // Discovery is not already running.
            var options = new Discovery.Settings(LocationUpdateInterval, FastLocationUpdateInterval, 100);

            var discovery = Discovery.Discovery.Instance;
            
            // Handlers are attached only inside this check; OnDisable detaches them only when
            // Discovery reports started, matching this pairing.
            if (!discovery.IsStarted())
            {
                discovery.OnLocationUpdate += OnDiscoveryLocationUpdate;
                discovery.OnLocationError += OnDiscoveryLocationError;
                
                discovery.Initialize(options);
                discovery.StartUpdates();
            } 
            
            api = GetComponent<OnlineMaps>();
            
            api.control.OnMapPress += OnMapPress;
            api.control.OnMapDrag += OnMapDrag;
            api.control.OnMapRelease += OnMapRelease;
            // Tile requests use the URL format held in Storage.
            api.customProviderURL = Storage.TilesUrlFormat;
            
            if (null != pushNotificationManager)
            {
                pushNotificationManager.OnNotificationsReceived += OnNotificationReceived;
            }
            
            // Must run after api is assigned because it reads the map's visible corners.
            UpdateAllowRange();

            // Every second, repeats the full location refresh with the last fix so players and
            // markers stay current when the device does not move; ObserveOnMainThread keeps Unity
            // calls on the main thread, and a zero position is skipped because no fix has arrived.
            playersUpdateTrigger = Observable.Interval(PlayersUpdateInterval)
                .ObserveOnMainThread()
                .Subscribe(i =>
                {
                    if (Vector2.zero != currentLngLat)
                    {
                        OnLocationChanged(currentLngLat);    
                    }
                });

            // Reads the player handed over by the previous scene and starts the map tutorial if
            // needed.
            if (Args.ObjectArgs.ContainsKeySafe(PlayerArgsKey))
            {
                currentPlayer = (PlayerEntity) Args.ObjectArgs.GetSafe(PlayerArgsKey);
                
                InitializeTutorialLayer();
            }

            // The drag-position hook is attached one frame later through RichCoroutine.OnNextFrame
            // and removed in OnDisable.
            StartCoroutine(RichCoroutine.OnNextFrame(() => {
                OnlineMaps.instance.OnChangePosition += layer.UpdateMarkerPositionsOnDrag;
            }));
            
            OnInnerStart();
        }

        [UsedImplicitly]
        private void OnDisable()
        {
            // Clearing the flag lets OnInnerStart run again on the next enable.
            isOnInnerStartExecuted = false;
            
            tutorialLayerBehaviour.CleanRootSteps();
            tutorialLayerBehaviour.HideLayerNoDelay();
            
            if (null != pushNotificationManager)
            {
                pushNotificationManager.OnNotificationsReceived -= OnNotificationReceived;
            }
            
            api.control.OnMapPress -= OnMapPress;
            api.control.OnMapDrag -= OnMapDrag;
            api.control.OnMapRelease -= OnMapRelease;
            OnlineMaps.instance.OnChangePosition -= layer.UpdateMarkerPositionsOnDrag;

            // Disposing stops the one-second player refresh; the field is nulled so a repeated
            // disable skips it.
            if (null != playersUpdateTrigger)
            {
                playersUpdateTrigger.Dispose();
                playersUpdateTrigger = null;
            }

            var discovery = Discovery.Discovery.Instance;
            
            if (discovery.IsStarted())
            {
                discovery.StopUpdates();
                
                discovery.OnLocationUpdate -= OnDiscoveryLocationUpdate;
                discovery.OnLocationError -= OnDiscoveryLocationError;
            }
            
            // Cancels a pending EnableFollowMode so it cannot fire while the scene is inactive.
            DisableFollow();

            // Disposes every marker-fetch subscription so late responses do not render markers
            // into a disabled scene; null entries are skipped.
            foreach (var subscription in subscriptions)
            {
                if (null != subscription)
                {
                    subscription.Dispose();
                }
            }
            subscriptions.Clear();
            
        }
        
        [UsedImplicitly]
        private void OnDestroy()
        {
            DisableFollow();
        }
        
        [UsedImplicitly]
        private void Start()
        {
            // Calls OnInnerStart as well because Start runs after the first OnEnable; the flag
            // makes the second call a no-op.
            OnInnerStart();
            
            layer.OnMapObjectOpenReciever.Subscribe(r =>
            {
                // A chest claimed by someone other than the current player shows the claimer panel
                // instead of opening; otherwise, outside AR, a player object starts the match
                // panel and anything else goes to the chest flow.
                if (r.IsMarker && null != r.MarkerObject.Entity.CurrentClaimer && r.MarkerObject.Entity.CurrentClaimer.PlayerIndexId != currentPlayer.Id)
                {
                    playerMarkerLayer.RenderClaimer(r.MarkerObject.Entity.CurrentClaimer);
                    GameObjects.Active (playerMarkerLayer.gameObject);
                } 
                else if (!augmentedEnabled)
                {
                    if (r.IsPlayer)
                    {
                        OnPlayerRequestMatch(r.PlayerObject.Entity);
                    }
                    else
                    {
                        OnOpenChestEvent(r);    
                    }
                    
                }
                
            });

            // Leaving range removes the chest from objectsInRange and stops vibration, but only
            // while the map (not AR) is shown.
            layer.OnMapObjectOutOfRangeReciever
                .Where(r => r.IsMarker)
                .Subscribe(r =>
                {
                    var uuid = r.MarkerObject.Entity.Uuid;
                    var current = objectsInRange.Find(o => o.MarkerObject.Entity.Uuid == uuid);

                    if (!augmentedEnabled)
                    {
                        if (null != current)
                        {
                            objectsInRange.Remove(current);
                        }

                        DisableVibration();
                    }
                });

            // Entering range adds the chest once per Uuid and starts periodic vibration, again
            // only outside AR.
            layer.OnMapObjectInRangeReciever
                .Where(r => r.IsMarker)
                .Subscribe(r =>
                {
                    var uuid = r.MarkerObject.Entity.Uuid;

                    if (!augmentedEnabled)
                    {
                        var current = objectsInRange.Find(o => o.MarkerObject.Entity.Uuid == uuid);
                        
                        if (null == current)
                        {
                            objectsInRange.Add(r);
                        }
                        
                        EnableVibration();    
                    }
                    
                });

            // When the player toggles map visibility, the new flag is posted with the current
            // position and nearby players are reloaded.
            layer.OnVisibilityChangedReciever.Subscribe(r =>
                {
                    var lng = currentLngLat.y;
                    var lat = currentLngLat.x;

                    var entity = new PutLatLngRequest(lng, lat, r);
                    
                    this.Execute<PlayerMarkerEntity>(entity, true).FireAndForget(null);

                    FetchNearbyPlayers(currentLngLat);
                });

        }

        /// <summary>
        /// One-time setup per enable cycle: resets first-centering, installs the layer comparer,
        /// reloads the player argument and, when a position is already known, clears and refetches
        /// markers.
        /// </summary>
        private void OnInnerStart()
        {
            if (!isOnInnerStartExecuted)
            {
                isFirstCenterOnSelf = false;

                OnlineMapsTileSetControl.instance.markerComparer = new MarkerComparer();

                if (Args.ObjectArgs.ContainsKeySafe(PlayerArgsKey))
                {
                    currentPlayer = (PlayerEntity) Args.ObjectArgs.GetSafe(PlayerArgsKey);

                    InitializeTutorialLayer();
                }

                // Only refetches when a longitude was already recorded, compared against zero with
                // a 1e-06 tolerance, so the first enable with no fix does nothing here.
                if (!RichNumber.IsEqualsDouble(currentLngLat.x, 0d, 1e-06))
                {
                    layer.ClearAllMarkers();

                    FetchMarkers(currentLngLat);
                }

                isOnInnerStartExecuted = true;
            }
        }
        
        [UsedImplicitly]
        private void Update()
        {
            // Samples and smooths the compass at most every CompassUpdateRate seconds; the same
            // tick checks whether the device position has left the screen to schedule
            // re-following.
            if ((Time.time - lastCompassUpdateTime) > CompassUpdateRate)
            {
                lastCompassUpdateTime = Time.time;
                
                var rawValue = Input.compass.trueHeading;
                var smoothValue = smoothCompass.apply(rawValue);
                
                currentCompass = smoothValue;

                if (!PositionInScreenRect)
                {
                    CheckFollowPosition();
                } 
            }
            
            // Eases the displayed compass toward the smoothed heading at CameraRotationSpeed per
            // second; the layer receives it as a fraction of a full turn (e.g. 90 degrees gives
            // 0.25).
            lerpedCompass = Mathf.LerpAngle(lerpedCompass, currentCompass, Time.deltaTime * CameraRotationSpeed);

            layer.UpdateCompassValue(lerpedCompass / 360);            

            float azimuth = currentCompass;

            var cRot = OnlineMapsTileSetControl.instance.cameraRotation.y;

            // Chooses the short way round for the camera: with azimuth 350 and camera at 10, 340
            // exceeds 10, so the target becomes -10 and the camera turns 20 degrees instead of
            // 340.
            if ((azimuth - cRot) > 360 - azimuth && azimuth >= 0)
            {
                currentCompass = azimuth - 360;
            }
            
            // Camera rotation moves toward the possibly wrapped heading by Time.deltaTime * 5 each
            // frame, so it converges over several frames rather than jumping.
            azimuth = Mathf.Lerp(OnlineMapsTileSetControl.instance.cameraRotation.y, currentCompass, Time.deltaTime * 5);
            
            OnlineMapsTileSetControl.instance.cameraRotation = new Vector2(0, azimuth);
            
            // While a chest is in range, vibrates again each time more than VibrationRate seconds
            // have passed since the last one.
            if (vibrationEnabled && (Time.time - lastVibrateTime) > VibrationRate)
            {
                lastVibrateTime = Time.time;
                
                Devices.VibrateCompat();
            } 
            
            // Following: the map chases the device position each frame by inertia * deltaTime;
            // otherwise it either stays put (dontLerp) or glides toward lastAlowedLngLat after an
            // out-of-bounds release.
            if (isReadyToFollowPosition)
            {
                var lerped = Vector2.Lerp(api.position,
                        currentLngLat, inertia * Time.deltaTime);
            
                api.SetPosition(lerped.x, lerped.y);    
            }
            else
            {
                if (dontLerp) { return; }
                
                var lerped = Vector2.Lerp(api.position,
                    lastAlowedLngLat, inertia * Time.deltaTime);
            
                api.SetPosition(lerped.x, lerped.y);
            }   
        }
        
        #endregion
        
        #region Logic
        
        /// <summary>
        /// Opens the box panel for a tapped chest: the tutorial chest always opens directly, an
        /// in-range chest opens after an energy check, and an out-of-range chest moves the map to
        /// it and opens the panel with the fourth RenderBox argument set to true.
        /// </summary>
        public void OnOpenChestEvent(MapLayerBehaviour.MarkerHolder chestMarker)
        {
            // Taps are ignored while the layer reports it is refreshing itself.
            if (layer.IsSelfRefreshing) { return; }
            
            var uuid = chestMarker.MarkerObject.Entity.Uuid;
            
            if (uuid == TutorialChestId)
            {
                currentRewardMarker = chestMarker;
                
                var markerDef = chestMarker.MarkerObject.Entity;
                var boxDef = markerDef.RankedContents.BoxContents;
                
                // Tracks a fixed analytics step number for tutorial battles 2 to 5; other battle
                // ids record nothing.
                switch (TutorialScenarios.BattleIdCurrent)
                {                        
                    case 2:
                        AnalyticsWrapper.TrackV2TutorialStep(10, 0, string.Empty);
                        break;
                    case 3:
                        AnalyticsWrapper.TrackV2TutorialStep(25, 0, string.Empty);
                        break;
                    case 4:
                        AnalyticsWrapper.TrackV2TutorialStep(38, 0, string.Empty);
                        break;
                    case 5:
                        AnalyticsWrapper.TrackV2TutorialStep(56, 0, string.Empty);
                        break;
                }
                
                GameObjects.Active (layer.RankedRewardLayer.gameObject);
                
                layer.RankedRewardLayer.RenderBox(layer.CurrentPlayerOrNull, boxDef, false, false, false, markerDef);
                    
                return;
            }

            // Consumes the in-range entry so the same chest is not matched again; when absent,
            // currentRewardMarker is cleared and the map jumps to the chest.
            var current = objectsInRange.Find(o => o.MarkerObject.Entity.Uuid ==  uuid); 
            
            if (null != current)
            {
                currentRewardMarker = current;
                
                objectsInRange.Remove(current);
            }
            else
            {
                currentRewardMarker = null;
                
                api.position = chestMarker.MarkerObject.Marker.position;
            }
            
            var markerDefOutOfRange = chestMarker.MarkerObject.Entity;
            var boxDefOutOfRange = markerDefOutOfRange.RankedContents.BoxContents;

            if (null != currentRewardMarker)
            {
                var currentEnergyAmount = layer.CurrentPlayerEnergyUnsafe();

                // Opens the box only when current energy covers the box's EnergyDiff; e.g. energy
                // 3 against a cost of 5 shows the no-energy layer instead.
                if (currentEnergyAmount >= markerDefOutOfRange.RankedContents.BoxContents.EnergyDiff)
                {
                    GameObjects.Active (layer.RankedRewardLayer.gameObject);

                    layer.RankedRewardLayer.RenderBox(layer.CurrentPlayerOrNull, boxDefOutOfRange, false, false, false,
                        markerDefOutOfRange);
                }
                else
                {
                    GameObjects.Active (layer.NoEnergyLayer.gameObject);
                    
                    layer.NoEnergyLayer.Render(layer.CurrentPlayerOrNull, boxDefOutOfRange);
                }
            }
            else
            {
                // Out of range, the chest becomes the reward marker only if it already has a
                // claimer or when running in the editor, so OnRankedRewardOpen can continue with
                // it.
                if (null != markerDefOutOfRange.CurrentClaimer || RichUnity.IsAnyEditor())
                {
                    currentRewardMarker = chestMarker;
                }

                var isCurrentCreatureOnClaim = layer.IsCurrentCreatureOnClaim();
                
                GameObjects.Active (layer.RankedRewardLayer.gameObject);
                
                layer.RankedRewardLayer.RenderBox(layer.CurrentPlayerOrNull, boxDefOutOfRange, false, true, isCurrentCreatureOnClaim,
                    markerDefOutOfRange);

                
            }
        }
        
        /// <summary>
        /// Jumps the map straight to the device position without lerping and makes it the new
        /// glide-back target.
        /// </summary>
        public void CenterOnSelfPosition()
        {
            api.position = currentLngLat;
            
            lastAlowedLngLat = currentLngLat;
        }
        
        /// <summary>
        /// Returns from AR or reward views to the map: re-enables the map camera, leaves AR mode,
        /// stops vibration, redraws the layer and runs a full location refresh.
        /// </summary>
        public void ShowMap()
        {
            mapCamera.enabled = true;
            
            augmentedEnabled = false;
            
            DisableVibration();
            
            layer.RenderLayer();
            
            OnLocationChanged(currentLngLat);
        }
        
        /// <summary>
        /// Clears markers and drops quality before loading the main scene; during the tutorial the
        /// back button shake is switched off.
        /// </summary>
        public void LoadMenuScene()
        {
            layer.ClearAllMarkers();

            SetQuality(0);
            
            AudioPlayer.Instance.PlayPreloaded("ButtonClickSoundPrefab");
            
            HudStateController.LoadScene(typeof(Main.MainBehaviour));

            if (!Storage.TutorialComplete)
            {
                backButton.SetBool("Shake", false);
            }            
        }

        public void UpdateAll()
        {
            OnLocationChanged(currentLngLat);
        }

        /// <summary>
        /// Vibrates once immediately and arms periodic vibration in Update, only if the user has
        /// vibration turned on in Storage.
        /// </summary>
        private void EnableVibration()
        {
            if (Storage.VibrationIsOn)
            {
                Devices.VibrateCompat ();
                lastVibrateTime = Time.time;
                vibrationEnabled = true;
            }
        }

        private void DisableVibration()
        {
            vibrationEnabled = false;
        }
        
        /// <summary>
        /// Starts the apply request for the chest being opened; an explicit marker wins over
        /// currentRewardMarker, and nothing is sent while a request is already locked in flight.
        /// </summary>
        private void OnChestOpenClick(MarkerEntity markerOrNull)
        {
            AnalyticsWrapper.TrackArLocatedBox();
            
            if (StorageImpl.Instance.TutorialComplete)
            {
                switch (TutorialScenarios.BattleIdCurrent)
                {
                    case 2:
                        AnalyticsWrapper.TrackV2TutorialStep(14, 0, string.Empty);
                        break;  
                    case 3:
                        AnalyticsWrapper.TrackV2TutorialStep(28, 0, string.Empty);
                        break;  
                    case 4:
                        AnalyticsWrapper.TrackV2TutorialStep(41, 0, string.Empty);
                        break;
                    case 5:
                        AnalyticsWrapper.TrackV2TutorialStep(59, 0, string.Empty);
                        break;
                }
            }
            
            AudioPlayer.Instance.PlayPreloaded("ButtonClickSoundPrefab");

            // With a current reward marker, the explicit marker (if any) supplies the uuid;
            // without one, only an explicit marker can start the request.
            if (null != currentRewardMarker && currentRewardMarker.IsMarker)
            {
                var entity = markerOrNull ?? currentRewardMarker.MarkerObject.Entity;
                
                if (!isApplyRequestLockEnabled)
                {             
                    OnApplyRequestSafe(entity.Uuid);    
                }
                
            } else if (null != markerOrNull)
            {
                if (!isApplyRequestLockEnabled)
                {
                    OnApplyRequestSafe(markerOrNull.Uuid);    
                }
            }
        }
        
        /// <summary>
        /// Sends the apply request for a chest uuid; the tutorial chest buys a local box by rank,
        /// while server chests are retried on failure until the retry count reaches
        /// MaxOpenChestRetries.
        /// </summary>
        private void OnApplyRequestSafe(string markerUuid)
        {
            // The lock is released in OnApplyReward, after a failed tutorial-chest purchase, and
            // after the last failed retry on the server-chest path.
            isApplyRequestLockEnabled = true;
            
            if (TutorialChestId == markerUuid)
            {
                // Rank id stored in the marker's customData by CreateOrUpdateTutorialChestMarker,
                // i.e. the tutorial battle id minus one.
                var rankId = (int)currentRewardMarker.MarkerObject.Marker.customData;
                
                var entity = new PutPurchaseTutorialBoxRequest(rankId);

                this.Execute<PurchaseEntity>(entity, true)
                    .Subscribe(s =>
                    {
                        OnApplyReward(s);
                    }, ex =>
                    {
                        isApplyRequestLockEnabled = false;
                        
                        OnInnerHandleException(ex);
                    });

                return;
            }
            
            var reqEntity = new PutApplyRequest(markerUuid);
            
            this.Execute<PurchaseEntity>(reqEntity, true)
                .Subscribe(OnApplyReward, ex =>
                {
                    // On failure, retries recursively while the counter is below three; e.g. with
                    // the counter at 0, three more attempts run before the error alert is shown
                    // and the lock released.
                    if (currentOpenChestRetries < MaxOpenChestRetries)
                    {
                        currentOpenChestRetries++;
                        
                        OnApplyRequestSafe(markerUuid);       
                    }
                    else
                    {
                        isApplyRequestLockEnabled = false;
                        
                        OnInnerHandleException(ex);
                    }
                    
                });
        }

        /// <summary>
        /// Handles a successful apply: records one tutorial step group, hides map and AR layers,
        /// releases the request lock and shows the reward panel, whose first close restores the map
        /// and reloads markers.
        /// </summary>
        private void OnApplyReward(PurchaseEntity entity)
        {
            AnalyticsWrapper.TrackReceivedBoxAwards();
            
            // The else-if chain completes at most one pending step pair per reward, chosen by
            // which earlier step is already stored.
            if (!Storage.TutorialComplete)
            {
                if (Storage.TutorialStepCompleted(15)  &&
                    !Storage.TutorialStepCompleted(5))
                {                                            
                    StartCoroutine(WaitToShakeBackButton());   
                    
                    Storage.CompleteTutorialStep(5);
                    Storage.CompleteTutorialStep(23);   
                }
                else
                if (Storage.TutorialStepCompleted(17)  &&
                    !Storage.TutorialStepCompleted(7))
                {    
                    Storage.CompleteTutorialStep(7);    
                }
                else
                if (Storage.TutorialStepCompleted(19)  &&
                    !Storage.TutorialStepCompleted(8))
                {
                    Storage.CompleteTutorialStep(8);
                }
                else
                if (Storage.TutorialStepCompleted(21)  &&
                    !Storage.TutorialStepCompleted(10))
                {                    
                    Storage.CompleteTutorialStep(10);
                }                
            }
            
            layer.HideLayer();
            
            tutorialLayerBehaviour.HideLayerNoDelay();
            
            augmentedBehaviour.Hide();
            
            isApplyRequestLockEnabled = false;
            
            rewardBehaviour.Render(entity, augmentedBehaviour.CurrentRenderObject);
            
            // Take(1) handles only the first close of this reward so repeated rewards do not pile
            // up handlers; the AR object is destroyed only after the reward panel has used it.
            rewardBehaviour.CloseReceiver.Take(1).Subscribe(unit =>
            {
                if (null != augmentedBehaviour && null != augmentedBehaviour.CurrentRenderObject)
                {
                    Destroy(augmentedBehaviour.CurrentRenderObject);
                }

                rewardBehaviour.HideLayer();
                
                ShowMap();
                
                FetchMarkers(currentLngLat);
            });

            tutorialLayerBehaviour.RenderNexTip();
        }
        
        /// <summary>
        /// Stores the new fix with longitude in x and latitude in y before running the shared
        /// refresh.
        /// </summary>
        private void OnDiscoveryLocationUpdate(Location location)
        {
            currentLngLat = new Vector2((float)(location.Lng), (float)(location.Lat));
            
            OnLocationChanged(currentLngLat);
        }
        
        /// <summary>
        /// Location errors are wrapped in an Exception and shown as the location alert.
        /// </summary>
        private void OnDiscoveryLocationError(string error)
        {
            OnInnerLocationException(new Exception(error));
        }

        /// <summary>
        /// Shared refresh for a position: moves the device marker, posts the location, reloads
        /// nearby players, decides whether to refetch markers or place the tutorial chest, and
        /// centers the map on the first call.
        /// </summary>
        private void OnLocationChanged(Vector2 lngLat)
        {
            currentLngLat = lngLat;
            
            layer.UpdateDevicePosition(currentLngLat);

            TryUpdateLocation(currentLngLat);
            
            FetchNearbyPlayers(currentLngLat);
            
            // This branch is taken while lastMarkersUpdateLngLat is still zero, which holds until
            // a non-tutorial FetchMarkers records a position.
            if (Vector2.zero == lastMarkersUpdateLngLat)
            {            
                var diff = OnlineMapsUtils.DistanceBetweenPointsD(currentLngLat, lastMarkersUpdateLngLat);

                if (diff >= MarkersUpdateKmDiff)
                {
                    FetchMarkers(currentLngLat);
                }   

                // During the tutorial, a matching battle and incomplete step records analytics and
                // then places or moves the tutorial chest; when no case matches the method returns
                // here, which also skips first centering below.
                if (!Storage.TutorialComplete)
                {
                    if (TutorialScenarios.BattleIdCurrent == 2 && !Storage.TutorialStepCompleted(5))
                    {
                        AnalyticsWrapper.TrackV2TutorialStep(9, 0, string.Empty);
                    }
                    else
                    if (TutorialScenarios.BattleIdCurrent == 3 && !Storage.TutorialStepCompleted(7))
                    {
                        AnalyticsWrapper.TrackV2TutorialStep(24, 0, string.Empty);
                    }
                    else
                    if (TutorialScenarios.BattleIdCurrent == 4 && !Storage.TutorialStepCompleted(8))
                    {
                        AnalyticsWrapper.TrackV2TutorialStep(37, 0, string.Empty);
                    }
                    else
                    if (TutorialScenarios.BattleIdCurrent == 5 && !Storage.TutorialStepCompleted(10))
                    {
                        AnalyticsWrapper.TrackV2TutorialStep(55, 0, string.Empty);
                    }
                    else
                    {
                        return;
                    }
                    
                    // Battle 5 or later uses box rank 4, earlier battles rank 1; e.g. battle 3
                    // gives 1.
                    var rankId = TutorialScenarios.BattleIdCurrent >= 5 ? 4 : 1;
                    
                    CreateOrUpdateTutorialChestMarker(rankId);    
                }
                
            }
            else if (OnlineMapsUtils.DistanceBetweenPointsD(currentLngLat, lastMarkersUpdateLngLat) >= MarkersUpdateKmDiff)
            {
                FetchMarkers(currentLngLat);
            }

            if (!isFirstCenterOnSelf)
            {
                CenterOnSelfPosition();
                
                isFirstCenterOnSelf = true;    
            }
        }

        /// <summary>
        /// A press stops the glide-back lerp and refreshes marker info for the current position.
        /// </summary>
        private void OnMapPress()
        {
            dontLerp = true;
            
            layer.UpdateMarkerInfo(currentLngLat);
        }

        /// <summary>
        /// Dragging cancels any pending re-follow and stops both following and glide-back until the
        /// release decides what happens.
        /// </summary>
        private void OnMapDrag()
        {
            if (IsInvoking("EnableFollowMode"))
            {
                CancelInvoke("EnableFollowMode");
            }
            
            isReadyToFollowPosition = false;
            
            dontLerp = true;
        }

        /// <summary>
        /// An out-of-bounds release sets the clamped position as the target and lets Update glide
        /// there; an in-bounds release keeps the map where it is.
        /// </summary>
        private void OnMapRelease()
        {
            if (IsOutOfBounds)
            {
                lastAlowedLngLat = LastAlowedPosition;
                
                dontLerp = false;
            }
            else
            {
                lastAlowedLngLat = api.position;
            }
        }

        public void OnPlayerMarkerMessageClick(PlayerMarkerBehaviour behaviour)
        {
            var currentMarker = behaviour.CurrentMarker;
            
            layer.RenderMessageLayer(currentMarker);
        }
        
        /// <summary>
        /// Starts a private battle with the selected player: stores the AR choice, replaces Args
        /// with the queue flags and request (discarding earlier entries), lowers quality and loads
        /// the loading scene.
        /// </summary>
        public void OnPlayerMarkerBattleClick(PlayerMarkerBehaviour behaviour)
        {
            AudioPlayer.Instance.PlayPreloaded("ButtonClickSoundPrefab");
            GameObjects.NotActive (playerMarkerLayer.gameObject);
            
            var arEnabledOnBoth = playerMarkerLayer.IsAr;
			Storage.ArBattleOn = arEnabledOnBoth;
			
			var reqEntity = new EnqueueEntity
			{
				CreatureId = Storage.LastSelectedCreatureId,
				Type = QueueType.PrivateBattle,
				VillainPlayerId = selectedPlayerEntity.PlayerId                    
			};
			
			Args.BoolArgs = new Dictionary<string, bool>
			{
				{"__mf_queue_mode_key", true},
				{"__mf_private_queue_key", true}
			};
			
			Args.ObjectArgs = new Dictionary<string, object>
			{
			    {"__mf_queue_mode_key", reqEntity}
			};
			
			SetQuality(0);
            
			HudStateController.LoadScene(typeof(Loading.LoadingBehaviour));
        }
        
        public void OnPlayerMarkerCancelClick(PlayerMarkerBehaviour behaviour)
        {
            GameObjects.NotActive(playerMarkerLayer.gameObject);
        }

        /// <summary>
        /// Destroys the alert only if one exists; the field is not cleared.
        /// </summary>
        private void OnAlertCloseClick()
        {
            if (null != currentAlert)
            {                
                Destroy(currentAlert);
            }
        }

        /// <summary>
        /// Remembers the claim so it can be reopened or retried, then swaps the box panel for the
        /// no-energy panel.
        /// </summary>
        private void OnClaimNoEnergyClick(RankedRewardLayerBehaviour.InnerMarkerDef innerMarkerDef)
        {
            tryClaimMarker = innerMarkerDef;
            
            GameObjects.Active (layer.NoEnergyLayer.gameObject);
            
            GameObjects.NotActive (layer.RankedRewardLayer.gameObject);
            
            layer.NoEnergyLayer.Render(layer.CurrentPlayerOrNull, innerMarkerDef.BoxDef);
        }

        private void OnRankedRewardNoResource2Click(RankedRewardLayerBehaviour.InnerMarkerDef markerDef)
        {
            GameObjects.NotActive (layer.RankedRewardLayer.gameObject);
            
            HudStateController.LoadScene(typeof(Purchases.PurchasesBehaviour));
        }
        
        /// <summary>
        /// Plays one sound per notification, the battle sound when its type key matches the battle
        /// message type and the generic sound otherwise, then shows the badge; the badge is set
        /// even for an empty list, and nothing happens when layer is null.
        /// </summary>
        private void OnNotificationReceived (IList<ReceivedNotification> notifications) 
        {
            if (null != layer)
            {
                foreach (var n in notifications)
                {
                    var dict = n.userData;

                    if (dict.ContainsKey(Notifies.TypeKey))
                    {
                        var type = dict[Notifies.TypeKey];
                    
                        var isBattleNotify = type == Notifies.FetchMessageType(PlayerMessageType.BattleType);
                    
                        var soundKey = isBattleNotify ? "BattleNotifySoundPrefab" : "NotifySoundPrefab";
                
                        AudioPlayer.Instance.PlayPreloaded(soundKey);
                    }
                    else
                    {
                        AudioPlayer.Instance.PlayPreloaded("NotifySoundPrefab");
                    }
                }

                layer.NotifyBadgeActive(true);
            }
        }

        /// <summary>
        /// Server-error alert for claim failures: restores the map, hides reward and AR views and
        /// shows the message derived by HttpException.DefaultMessage.
        /// </summary>
        private void OnInnerHandleGenericException(Exception ex)
        {
            var catalog = Messages.UnsafeInstance().Catalog;
            
            ShowMap();
            rewardBehaviour.HideLayer();
            augmentedBehaviour.Hide();

            currentAlert = AlertLayerBehaviour.NewInstance("ErrorSoundPrefab");

            var btnActions = new Dictionary<string, Action>
            {
                {catalog.GetString("Close"), OnAlertCloseClick}
            };
            
            AlertLayerBehaviour.ApplyText(currentAlert, HttpException.DefaultMessage(ex, Catalog));
            AlertLayerBehaviour.ApplyActions(currentAlert, btnActions);
        }

        /// <summary>
        /// Alert used when applying a chest ultimately fails; shows a fixed localized text instead
        /// of the exception message.
        /// </summary>
        private void OnInnerHandleException(Exception ex)
        {
            var catalog = Messages.UnsafeInstance().Catalog;
            
            ShowMap();
            rewardBehaviour.HideLayer();
            augmentedBehaviour.Hide();

            currentAlert = AlertLayerBehaviour.NewInstance("ErrorSoundPrefab");
            
            const string text = "Ooops. Maybe you are moving too fast or too far from the chest. Try again.";
            var localizedText = catalog.GetString(text);

            var btnActions = new Dictionary<string, Action>
            {
                {catalog.GetString("Close"), OnAlertCloseClick}
            };
            
            AlertLayerBehaviour.ApplyText(currentAlert, localizedText);
            AlertLayerBehaviour.ApplyActions(currentAlert, btnActions);
        }

        /// <summary>
        /// Alert for location errors; logs the exception and asks the user to enable location
        /// services.
        /// </summary>
        private void OnInnerLocationException(Exception ex)
        {
            Debug.Log("MapBehaviour::OnInnerLocationException->" + ex);
            var catalog = Messages.UnsafeInstance().Catalog;
            
            ShowMap();
            rewardBehaviour.HideLayer();
            augmentedBehaviour.Hide();

            currentAlert = AlertLayerBehaviour.NewInstance("ErrorSoundPrefab");

            const string text = "Enable location service to use map.";
            var localizedText = catalog.GetString(text);

            var btnActions = new Dictionary<string, Action>
            {
                {catalog.GetString("Close"), OnAlertCloseClick}
            };
            
            AlertLayerBehaviour.ApplyText(currentAlert, localizedText);
            AlertLayerBehaviour.ApplyActions(currentAlert, btnActions);
        }
        
        /// <summary>
        /// Closing the no-energy panel reopens the box panel for a deferred claim and forgets it;
        /// also called when a rewarded video fails to load.
        /// </summary>
        public void OnNoEnergyLayerClose(Unit unit)
        {
            GameObjects.NotActive (layer.NoEnergyLayer.gameObject);

            if (null != tryClaimMarker)
            {
                var isCurrentCreatureOnClaim = layer.IsCurrentCreatureOnClaim();

                var boxDef = tryClaimMarker.BoxDef;
                var markerDef = tryClaimMarker.Marker;
                
                GameObjects.Active (layer.RankedRewardLayer.gameObject);
            
                layer.RankedRewardLayer.RenderBox(layer.CurrentPlayerOrNull, boxDef, false, true,
                    isCurrentCreatureOnClaim, markerDef);

                tryClaimMarker = null;
            }
        }

        /// <summary>
        /// Refills energy by amount; -1 instead leaves for the purchases scene. The action button
        /// is disabled while the request runs and re-enabled on either outcome.
        /// </summary>
        public void OnNoEnergyLayerRefresh(int energyAmount)
        {
            layer.NoEnergyLayer.SetActionButtonEnabled(false);
            
            if (-1 == energyAmount)
            {
                HudStateController.LoadScene(typeof(Purchases.PurchasesBehaviour));
                
                return;
            }
            
            var entity = new PutRefreshEnergyRequest(energyAmount);
            
            this.Execute<IntEntity>(entity, true)
                .Subscribe(r =>
                {
                    layer.NoEnergyLayer.SetActionButtonEnabled(true);
                    
                    GameObjects.NotActive (layer.NoEnergyLayer.gameObject);
                    
                    layer.RenderLayer();
                    
                    // After a refill the deferred claim is retried directly; tryClaimMarker is not
                    // cleared on this path.
                    if (null != tryClaimMarker)
                    {
                        OnRankedRewardClaim(tryClaimMarker.Marker);
                    }
                    
                }, ex =>
                {
                    layer.NoEnergyLayer.SetActionButtonEnabled(true);
                });
        }
        
        /// <summary>
        /// Registers this object as the ad listener; the show happens in onRewardedVideoLoaded.
        /// </summary>
        public void OnNoEnergyLayerAds(BoxDefEntity entity)
        {
            Ads.Initialize(this);
        }
        
        public void OnNoEnergyLayerAdsDebug()
        {
            Ads.Initialize(this);
        }

        public void OnRankedRewardClose(Unit unit)
        {
            GameObjects.NotActive (layer.RankedRewardLayer.gameObject);
        }
        
        /// <summary>
        /// Continues opening a box: the first time, shows the camera permission dialog and stops;
        /// afterwards, opens the chest with AR forced off if camera use was denied, or recenters
        /// when there is no current reward marker.
        /// </summary>
        public void OnRankedRewardOpen(BoxDefEntity entity)
        {
            lastRankedRewardOpen = entity;
            
            GameObjects.NotActive (layer.RankedRewardLayer.gameObject);

            if (!Storage.IsPermissionsLayerShowed(PermissionsLayerBehaviour.PermissionType.CAMERA))
            {
                layer.CameraPermissionsLayerBehaviour.Render(PermissionsLayerBehaviour.PermissionType.CAMERA);
                
                GameObjects.Active(layer.CameraPermissionsLayerBehaviour.gameObject);
                
                return;
            }
            
            if (null == currentRewardMarker)
            {
                CenterOnSelfPosition();
            }
            else if (null != entity)
            {                
                var forceDisableAr = Storage.IsDenyCameraUsage;
            
                OnPlayerApplyChest(currentRewardMarker.MarkerObject.Entity, forceDisableAr);
            }
        }

        /// <summary>
        /// Records that the dialog was shown and whether the camera may be used, then replays
        /// OnRankedRewardOpen with the saved entity, which now passes the dialog check.
        /// </summary>
        private void OnCameraPermissionsLayerResult(PermissionsLayerBehaviour.PermissionResult result)
        {            
            if (result.Granted)
            {
                AndroidPermissions.Request(AllowCamera, () =>
                {
                    Storage.SetPermissionsLayerShowed(PermissionsLayerBehaviour.PermissionType.CAMERA, true);
                    Storage.IsDenyCameraUsage = false;
                    
                    GameObjects.NotActive(layer.CameraPermissionsLayerBehaviour.gameObject);
                    
                    OnRankedRewardOpen(lastRankedRewardOpen);

                }, () =>
                {
                    Storage.SetPermissionsLayerShowed(PermissionsLayerBehaviour.PermissionType.CAMERA, true);
                    Storage.IsDenyCameraUsage = true;
                    
                    GameObjects.NotActive(layer.CameraPermissionsLayerBehaviour.gameObject);
                    
                    OnRankedRewardOpen(lastRankedRewardOpen);
                });
            }
            else
            {
                GameObjects.NotActive(layer.CameraPermissionsLayerBehaviour.gameObject);
                
                Storage.SetPermissionsLayerShowed(PermissionsLayerBehaviour.PermissionType.CAMERA, true);
                Storage.IsDenyCameraUsage = true;
                
                OnRankedRewardOpen(lastRankedRewardOpen);
            }
        }
        
        /// <summary>
        /// Opening from the claim view always skips AR.
        /// </summary>
        private void OnRankedRewardOpenClaim(MarkerEntity entity)
        {
            GameObjects.NotActive (layer.RankedRewardLayer.gameObject);

            OnPlayerApplyChest(entity, true);
        }
        
        /// <summary>
        /// Claims the chest with the last selected creature; the panel is non-interactive until
        /// success, which reloads markers and the player's own marker.
        /// </summary>
        private void OnRankedRewardClaim(MarkerEntity entity)
        {
            var creatureId = Storage.LastSelectedCreatureId;
            
            layer.RankedRewardLayer.IsInterractable(false);

            var putEntity = new PutClaimMarkerRequest(entity.Uuid, creatureId);
            
            this.Execute<MarkersEntity>(putEntity, true)
                .Subscribe(r =>
                {
                    layer.RankedRewardLayer.IsInterractable(true);
                    
                    layer.ClearAllMarkers();

                    FetchMarkers(currentLngLat);
                    
                    layer.RefreshPlayerSelf();
                    
                    GameObjects.NotActive (layer.RankedRewardLayer.gameObject);
                    
                }, OnInnerHandleGenericException);
        }

        /// <summary>
        /// Instantly claims the chest and, on success, reloads markers and opens it without AR.
        /// </summary>
        private void OnRankedRewardInstantClaim(MarkerEntity entity)
        {
            layer.RankedRewardLayer.IsInterractable(false);

            var putEntity = new PutClaimInstantRequest(entity.Uuid);
            
            this.Execute<MarkersEntity>(putEntity, true)
                .Subscribe(r =>
                {
                    layer.RankedRewardLayer.IsInterractable(true);
                    
                    layer.ClearAllMarkers();

                    FetchMarkers(currentLngLat);
                    
                    OnPlayerApplyChest(entity, true);
                    
                    GameObjects.NotActive (layer.RankedRewardLayer.gameObject);
                    
                }, OnInnerHandleGenericException);
        }
        
        #endregion
        
        #region Setters
        
        /// <summary>
        /// True only when the device position projects in front of the camera and strictly inside
        /// the 0..1 viewport on both axes.
        /// </summary>
        private bool PositionInScreenRect {
            get {
                var worldPos = OnlineMapsTileSetControl.instance.GetWorldPosition(currentLngLat);
                
                var viewportPos = mapCamera.WorldToViewportPoint(worldPos);
                
                return viewportPos.z > 0 &&
                       viewportPos.x > 0 && viewportPos.x < 1 &&
                       viewportPos.y > 0 && viewportPos.y < 1;
            }
        }
        
        /// <summary>
        /// The third and fourth Rect arguments hold current position plus allowRange, and the
        /// bounds checks below read them through width and height, giving the window [position -
        /// range, position + range] on each axis.
        /// </summary>
        private Rect Bounds {
            get {
                return new Rect(currentLngLat.x - allowRange, currentLngLat.y - allowRange,
                    currentLngLat.x + allowRange, currentLngLat.y + allowRange);
            }
        }
        
        /// <summary>
        /// E.g. device x 10 and range 0.5 give xMin 9.5 and width 10.5; a map x of 11 is out of
        /// bounds.
        /// </summary>
        private bool IsOutOfBounds {
            get {
                var rect = Bounds;
                
                return api.position.x < rect.xMin || api.position.x > rect.width ||
                       api.position.y < rect.yMin || api.position.y > rect.height;
            }
        }
        
        /// <summary>
        /// Clamps each axis of the map position into the same window; with the numbers above, x 11
        /// becomes 10.5 and an in-range value stays unchanged.
        /// </summary>
        private Vector2 LastAlowedPosition {
            get {
                var rect = Bounds;

                var position = api.position;
                
                var newX = position.x;
                var newY = position.y;
                
                if (position.x < rect.xMin)
                {
                    newX = rect.xMin;
                } 
                else if (position.x > rect.width)
                {
                    newX = rect.width;
                } 
                
                if (position.y < rect.yMin)
                {
                    newY = rect.yMin;
                } 
                else if (position.y > rect.height)
                {
                    newY = rect.height;
                } 

                return  new Vector2(newX, newY);
            }
        }
        
        #endregion
        
        #region Tutorial

        /// <summary>
        /// Starts the map tutorial steps only while the tutorial is incomplete and step 23 has not
        /// been stored.
        /// </summary>
        private void InitializeTutorialLayer()
        {
            if (!Storage.TutorialComplete && !Storage.TutorialStepCompleted(23))
            {                
                tutorialLayerBehaviour.InitializeRootSteps(TutorialScenarios.MapTutorialSteps());
                
                tutorialLayerBehaviour.Render();
            }
        }

        /// <summary>
        /// Places the tutorial chest east of the device: with offset 0.016 in x, r = 0.016 /
        /// distance, so dx = 0.016 * r and dy stays 0; e.g. a distance of 2.0 gives r 0.008 and dx
        /// 0.000128.
        /// </summary>
        private Vector2 GetTutorialChestPosition(Vector2 selfPos)
        {
            var offset = new Vector2(0.016f,0);
            var newPos = selfPos + offset;

            var distance = (float)OnlineMapsUtils.DistanceBetweenPointsD(selfPos, newPos);
            var r = 0.016f / distance;

            var dx = Mathf.Abs(selfPos.x - newPos.x) * r;
            var dy = Mathf.Abs(selfPos.y - newPos.y) * r;

            var npos = new Vector2(selfPos.x + dx, selfPos.y + dy);
            
            return npos;
        }
        
        /// <summary>
        /// Moves the tutorial chest if the layer already has one; otherwise builds a local marker,
        /// pulse prefabs and a pointer for step 23, then registers it.
        /// </summary>
        private void CreateOrUpdateTutorialChestMarker(int boxRankId)
        {
            var position = GetTutorialChestPosition(currentLngLat);

            // Stored in customData for the purchase request; it differs from boxRankId, e.g.
            // battle 3 gives customData 2 while the box contents use rank 1.
            var rankId = TutorialScenarios.BattleIdCurrent - 1;
            
            if (layer.TutorialChestExists)
            {
                layer.UpdateTutorialChestLocation(position);
                
                return;
            }

            var tutorialMarker = new MarkerEntity
            {
                RankId = boxRankId,
                Uuid = TutorialChestId,
                Lng = position.x,
                Lat = position.y,
                RankedContents = tutorialBoxDef(boxRankId)
            };

            if (!layer.ContainsMarker(MarkerMapObject.ObjectIdFor(tutorialMarker)))
            {
                var prefab = Instantiate(pulsePrefab, Vector3.zero, Quaternion.identity);
                var pactive = Instantiate(pulseActivePrefab, Vector3.zero, Quaternion.identity);
                
                var markerObject = MarkerMapObject.NewInstance(tutorialMarker,
                    api, layer.CanvasRoot, 1, prefab, pactive);

                var pointerTargetEntity = new PointerTargetEntity(
                    23, pactive
                );

                if (!Storage.TutorialStepCompleted(23))
                {
                    tutorialLayerBehaviour.RenderPointer(23, pointerTargetEntity);
                }

                markerObject.Marker.customData = rankId;
                
                layer.CreateOrUpdateTutorial(markerObject);
            }
        }

        /// <summary>
        /// Builds the local box contents: ranks below 4 give Resource1 7 to 9 and one R1; rank 4
        /// and above give 30 to 36 and one each of R1 to R3. All ranks cost no energy or Resource2.
        /// </summary>
        private RankedBoxEntity tutorialBoxDef(int boxRankId)
        {
            var boxDef = new BoxDefEntity();

            if (boxRankId < 4)
            {
                boxDef.BoxRankId = boxRankId;
                
                boxDef.Resource1Value = new IntRangeEntity(7, 9);
                
                boxDef.R1Value = new IntRangeEntity(1, 1);
                boxDef.R2Value = new IntRangeEntity(0, 0);
                boxDef.R3Value = new IntRangeEntity(0, 0);
            }
            else
            {
                boxDef.BoxRankId = boxRankId;
                
                boxDef.Resource1Value = new IntRangeEntity(30, 36);
                
                boxDef.R1Value = new IntRangeEntity(1, 1);
                boxDef.R2Value = new IntRangeEntity(1, 1);
                boxDef.R3Value = new IntRangeEntity(1, 1);
            }

            boxDef.Resource2Value = new IntRangeEntity(0, 0);
                
            boxDef.EnergyDiff = 0;
            
            boxDef.Resouce2Cost = 0;
            
            boxDef.ExpiresAtMinutes = TutorialExpiresFlag;

            var entity = new RankedBoxEntity
            {
                CollectionRankId = 1,
                BoxContents = boxDef
            };

            return entity;
        }
        
        #endregion
        
        #region Location
        
        /// <summary>
        /// Posts the position with the current visibility flag without waiting for a response.
        /// </summary>
        private void TryUpdateLocation(Vector2 lngLat)
        {            
            var lng = lngLat.y;
            var lat = lngLat.x;

            var entity = new PutLatLngRequest(lng, lat, layer.IsVisible);
            
            this.Execute<PlayerMarkerEntity>(entity, true).FireAndForget(null);
        }
        
        /// <summary>
        /// Schedules re-following after FollowDelay when following is off and none is pending;
        /// skipped while the primary button or touch is held.
        /// </summary>
        private void CheckFollowPosition()
        {
            if(Input.GetMouseButton(0))
                return;

            if (!isReadyToFollowPosition && !IsInvoking("EnableFollowMode"))
            {
                Invoke("EnableFollowMode", FollowDelay);
            }
        }

        /// <summary>
        /// Cancels a pending re-follow and keeps following off; does nothing when none is pending.
        /// </summary>
        private void DisableFollow()
        {
            if (IsInvoking("EnableFollowMode"))
            {
                isReadyToFollowPosition = false;
                
                CancelInvoke("EnableFollowMode");
            }
        }

        private void EnableFollowMode() {
            isReadyToFollowPosition = true;
        }
        
        #endregion
        
        #region Markers

        /// <summary>
        /// Before tutorial step 24 only the local tutorial chest is moved and no request is sent;
        /// afterwards the fetch position is recorded and the response rendered.
        /// </summary>
        private void FetchMarkers(Vector2 lngLat)
        {
            // Update tutorial chest and return
            if (!Storage.TutorialComplete && !Storage.TutorialStepCompleted(24))
            {
                var position = GetTutorialChestPosition(lngLat);
                
                layer.UpdateTutorialChestLocation(position);
                
                return;
            }
            
            lastMarkersUpdateLngLat = lngLat;

            var lng = lngLat.y;
            var lat = lngLat.x;

            var entity = new GetMarkersRequest(lng, lat, DefaultRadius);

            var request = this.Execute<MarkersEntity>(entity, true);

            // Null responses are filtered out, and the subscription is kept so OnDisable can
            // dispose it.
            subscriptions.Add(request.Where(r => null != r).Subscribe(RenderMarkers));
        }
        
        /// <summary>
        /// Removes markers missing from a non-empty response and creates only those not already on
        /// the layer, leaving existing ones untouched; marker info is refreshed even when the list
        /// is empty.
        /// </summary>
        private void RenderMarkers(MarkersEntity entity)
        {
            if (!entity.Markers.IsNullOrEmpty())
            {
                layer.ClearOutOfDateMarkers(entity.Markers);
            
                foreach ( var marker in entity.Markers)
                {
                    if (!layer.ContainsMarker(MarkerMapObject.ObjectIdFor(marker)))
                    {
                        var prefab = Instantiate(pulsePrefab, Vector3.zero, Quaternion.identity);
                        
                        var pactive = Instantiate(pulseActivePrefab, Vector3.zero, Quaternion.identity);
                        
                        var markerObject = MarkerMapObject.NewInstance(marker,
                            api, layer.CanvasRoot, 1, prefab, pactive);
                        
                        layer.CreateOrUpdate(currentPlayer.Id, markerObject);    
                    }   
                }   
            }
            
            layer.UpdateMarkerInfo(currentLngLat);
        }
        
        private void FetchNearbyPlayers(Vector2 lngLat)
        {
            var lng = lngLat.y;
            var lat = lngLat.x;

            var entity = new GetNearbyRequest(lng, lat, DefaultRadius);

            var request = this.Execute<MarkersEntity>(entity, true);

            request.Where(r => null != r).Subscribe(RenderPlayers);
        }
        
        /// <summary>
        /// Strips the list to the local player when hidden or before tutorial step 13, prunes stale
        /// players, then creates or updates other players only when visible and past step 24.
        /// </summary>
        private void RenderPlayers(MarkersEntity entity)
        {
            if (!entity.Players.IsNullOrEmpty())
            {
                if (!Storage.VisibleOnMap || (!Storage.TutorialComplete && !Storage.TutorialStepCompleted(13)))
                {
                    // Remove all excluding self
                    var self = entity.Players.Find(player => player.PlayerIndexId == Storage.PlayerIndexId);
                    
                    entity.Players.Clear();
                    
                    if (null != self)
                    {
                        entity.Players.Add(self);    
                    }
                }
                
                layer.ClearOutOfDatePlayers(entity.Players);

                foreach (var player in entity.Players)
                {
                    if (player.PlayerIndexId != Storage.PlayerIndexId && Storage.VisibleOnMap)
                    {
                        if (Storage.TutorialComplete || Storage.TutorialStepCompleted(24))
                        {
                            if (layer.ContainsPlayer(PlayerMapObject.ObjectIdFor(player)))
                            {
                                layer.UpdatePlayerMarker(player);    
                            }
                            else
                            {
                                var prefab = Instantiate(playerPulsePrefab, Vector3.zero, Quaternion.identity);
                                
                                var pactive = Instantiate(
                                    playerPulseActivePrefab, Vector3.zero, Quaternion.identity);
                                
                                var markerObject = PlayerMapObject.NewInstance(player,
                                    api, layer.CanvasRoot, MapLayer.Otherplayer, prefab, pactive);
                                
                                layer.CreatePlayerMarker(markerObject);    
                            }

                            continue;
                        }
                    }

                    // Any entry that does not take the path above, including the local player,
                    // reaches this update.
                    layer.UpdateCurrentPlayerMarkerEntity(player);
                }    
            }
        }

        /// <summary>
        /// Switches to the chest view: hides the map and camera, loads the prefab for the rank and,
        /// once loaded, enters AR mode, removes the chest from range tracking and the map, and in
        /// the editor or with AR off opens it at once.
        /// </summary>
        private void OnPlayerApplyChest(MarkerEntity entity, bool forceDisableAr)
        {
            AnalyticsWrapper.TrackTapOnBox();
            
            AudioPlayer.Instance.PlayPreloaded("ButtonClickSoundPrefab");
            
            DisableVibration();
            
            layer.HideLayer();
            
            mapCamera.enabled = false;
            
            TelsaFen.MeldaVel.Client.Models.Meta.FetchChestPrefabForRankId(entity.RankId).Subscribe(r =>
            {
                augmentedBehaviour.CreateChest(r);
                
                augmentedEnabled = true;
                
                if (!RichUnity.IsAnyEditor() && !forceDisableAr)
                {
                    augmentedBehaviour.RenderAR(r);
                }
            
                var uuid = entity.Uuid;
                
                // Try remove chest;
                var current = objectsInRange.Find(o => o.MarkerObject.Entity.Uuid ==  uuid);

                if (null != current)
                {                
                    objectsInRange.Remove(current);
                
                    layer.RemoveIfExists(current.MarkerObject.ObjectId);    
                }

                if (null != currentRewardMarker)
                {
                    layer.RemoveIfExists(currentRewardMarker.MarkerObject.ObjectId);

                    currentRewardMarker.MarkerObject.DestroySelf();
                }

                DisableVibration();

                if (RichUnity.IsAnyEditor() || forceDisableAr)
                {
                    OnChestOpenClick(entity);
                }
            });
        }

        /// <summary>
        /// Polls each frame until the map layer is active, then starts the back button shake.
        /// </summary>
        private IEnumerator WaitToShakeBackButton()
        {
            while (!layer.gameObject.activeSelf)
            {
                yield return null;
            }

            backButton.SetBool("Shake", true);
        }
        
        private void OnPlayerRequestMatch(PlayerMarkerEntity entity)
        {
            AudioPlayer.Instance.PlayPreloaded ("ButtonClickSoundPrefab");
            
            selectedPlayerEntity = entity;

            GameObjects.Active(playerMarkerLayer.gameObject);

            playerMarkerLayer.Render(entity, 0);
        }
        
        #endregion
        
        /// <summary>
        /// Sets allowRange to the latitude span of the visible map; e.g. top 55.76 and bottom 55.74
        /// give 0.02.
        /// </summary>
        private void UpdateAllowRange()
        {
            var topLeft  = api.topLeftPosition;
            var botRight = api.bottomRightPosition;
            
            allowRange = Mathf.Abs(topLeft.y - botRight.y);
        }

        #region ADS

        /// <summary>
        /// Shows the video only once per load cycle, guarded by isAdsShowing, and pauses vibration
        /// meanwhile.
        /// </summary>
        public void onRewardedVideoLoaded()
        {
            Debug.Log("Appodeal::onRewardedVideoLoaded");

            if (!isAdsShowing)
            {
                DisableVibration();
                
                Ads.ShowRewardedVideo();

                isAdsShowing = true;
            }           
        }

        /// <summary>
        /// On load failure, vibration resumes and the no-energy panel closes as if dismissed.
        /// </summary>
        public void onRewardedVideoFailedToLoad()
        {
            Debug.Log("Appodeal::onRewardedVideoFailedToLoad");
            
            EnableVibration();
            OnNoEnergyLayerClose(Unit.Default);
        }

        public void onRewardedVideoShown()
        {
            Debug.Log("Appodeal::onRewardedVideoShown");
        }

        /// <summary>
        /// A finished video asks the server for an energy refill; on success the no-energy panel
        /// closes and the layer redraws, and errors are ignored.
        /// </summary>
        public void onRewardedVideoFinished(int amount, string videoName)
        {
            Debug.Log("Appodeal::onRewardedVideoFinished->" + videoName);

            var entity = new PutAdsRefreshEnergyRequest();
            
            this.Execute<IntEntity>(entity, true)
                .Subscribe(r =>
                {
                    GameObjects.NotActive (layer.NoEnergyLayer.gameObject);
                    
                    layer.RenderLayer();

                }, ex =>
                {
                });
        }

        /// <summary>
        /// Clears the showing flag so the next load can show again, resumes vibration and hides the
        /// no-energy panel.
        /// </summary>
        public void onRewardedVideoClosed()
        {
            Debug.Log("Appodeal::onRewardedVideoShown");
            isAdsShowing = false;
            EnableVibration();
            
            GameObjects.NotActive (layer.NoEnergyLayer.gameObject);
        }

        #endregion
    }
}
