/*
 * Keeps the map's chest markers and nearby-player markers in step with server responses, and turns
 * screen taps on them into events. RefreshMarkers and RefreshPlayers send location-based requests
 * and allow only one request of each kind at a time. Each response handler clears its request
 * handle, then passes the received list to a generic diff that removes, updates or creates views
 * through parallel model and view dictionaries keyed by id. The marker scan radius shrinks or
 * grows between requests according to how many markers come back. A locally built tutorial chest
 * goes through the same diff path as server markers.
 */
using System;
using System.Collections.Generic;
using TelsaFen.MeldaVel.Client.Assets.Sources.Scenes.MapBox;
using TelsaFen.MeldaVel.Client.Net.Http;
using TelsaFen.MeldaVel.Client.Scenes.Tutorial;
using TelsaFen.MeldaVel.Client.Settings;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Markers;
using TelsaFen.MeldaVel.Protocol.Meta;
using TelsaFen.MeldaVel.Protocol.Players;
using TelsaFen.MeldaVel.Protocol.Purchases;
using Mapbox;
using UnityEngine;
using UniRx;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace TelsaFen.MeldaVel.Client.Scenes.MapBox
{
    /// <summary>
    /// Each model dictionary is paired with a view dictionary under the same keys: marker uuid for
    /// chests and player id for players. The generic helpers below add and remove entries from both
    /// dictionaries together.
    /// </summary>
    internal class MapMarkersController
    {
        private readonly MapMarkerViewFactory mapMarkerFactory;
        private readonly MapPlayerViewFactory mapPlayerFactory;
        private readonly GpsController gps;
        /// <summary>
        /// Serves as the upper bound when the scan radius doubles and as the maximum ray length for
        /// tap detection.
        /// </summary>
        private readonly float maxMarkerRadius = 512f;
        private readonly Func<PlayerEntity> playerGetter;
        private const string MapMarkerLayer = "MapMarker";
        private const string MapPlayerLayer = "MapPlayer";
        /// <summary>
        /// Holds the last applied marker models keyed by Uuid, and is the baseline the next
        /// response is diffed against.
        /// </summary>
        private readonly Dictionary<string, MarkerEntity> markerEntities;
        private readonly Dictionary<string, PlayerMarkerEntity> playerEntities;
        private IDisposable markerRequestSubscription;
        private IDisposable playerRequestSubscription;
        private readonly IEqualityComparer<MarkerEntity> markerEntityComparer;
        private readonly IEqualityComparer<PlayerMarkerEntity> playerMarkerEntityComparer;
        /// <summary>
        /// Stored squared so that RefreshMarkers can compare against sqrMagnitude without taking a
        /// square root.
        /// </summary>
        private readonly float networkRefreshTresholdSqr;
        private GeoCoordinate previousNetworkRefreshPoint;

        private readonly Dictionary<string, MapMarkerView> mapMarkerViews;
        private readonly Dictionary<string, MapPlayerView> mapPlayerViews;
        
        /// <summary>
        /// Responses with more markers than this make OnMarkersReceived shrink the radius and
        /// request again instead of applying them.
        /// </summary>
        private const int MarkerCapacity = 80;
        
        public float ScanRadius { get; private set; }
        
        public int MarkersSeen { get; private set; }

        /// <summary>
        /// updateTreshold is used both as the starting scan radius and as the movement distance
        /// that triggers a new marker request. Only ScanRadius changes later, so the movement
        /// threshold stays fixed.
        /// </summary>
        public MapMarkersController(MapMarkerViewFactory mapMarkerFactory, MapPlayerViewFactory mapPlayerFactory, GpsController gps,
            float updateTreshold, Func<PlayerEntity> playerIdHack)
        {
            this.mapMarkerFactory = mapMarkerFactory;
            this.mapPlayerFactory = mapPlayerFactory;
            this.gps = gps;
            playerGetter = playerIdHack;
            ScanRadius = updateTreshold;
            networkRefreshTresholdSqr = updateTreshold * updateTreshold;
            markerEntities = new Dictionary<string, MarkerEntity>();
            markerEntityComparer = new KeyComparer<string, MarkerEntity>(m => m.Uuid);
            mapMarkerViews = new Dictionary<string, MapMarkerView>();
            playerEntities = new Dictionary<string, PlayerMarkerEntity>();
            playerMarkerEntityComparer = new KeyComparer<string, PlayerMarkerEntity>(p => p.PlayerId);
            mapPlayerViews = new Dictionary<string, MapPlayerView>();
        }

        public void RefreshPlayers()
        {
            var gpsLocation = gps.Location;
            
            // A request that is still pending blocks a new one; the handle is cleared only in
            // OnPlayersReceived or OnPlayersException. Unlike markers, players have no movement
            // threshold.
            if(playerRequestSubscription != null) return;
            playerRequestSubscription = 
                Executor.Execute(
                        new GetNearbyRequest(gpsLocation.Latitude, gpsLocation.Longitude, (int) ScanRadius),
                        true
                    )
                    .Subscribe(OnPlayersReceived, OnPlayersException);
        }

        /// <summary>
        /// Positions are compared in meters. With a threshold of 100 the squared limit is 10000, so
        /// moving 80 m (6400) skips the request and moving 120 m (14400) sends it. Passing
        /// ignoreTreshold true skips only this distance check; the pending-request guard still
        /// applies.
        /// </summary>
        public void RefreshMarkers(bool ignoreTreshold = false)
        {
            var gpsLocation = gps.Location;
            var loc = gpsLocation.LatLonToMeters();
            var prev = previousNetworkRefreshPoint.LatLonToMeters();
            
            if (!ignoreTreshold)
            {
                if ((prev - loc).sqrMagnitude < networkRefreshTresholdSqr) return;
            }
            
            if(markerRequestSubscription != null) return;
            markerRequestSubscription = 
                Executor.Execute(
                    new GetMarkersRequest(gpsLocation.Latitude, gpsLocation.Longitude, (int) ScanRadius), 
                    true
                )
                .Subscribe(OnMarkersReceived, OnMarkersException);
            // The new reference point is saved when the request is sent, not when its response
            // arrives.
            previousNetworkRefreshPoint = gpsLocation;
        }

        private void OnMarkersException(Exception e)
        {
            // Clearing the handle reopens the guard in RefreshMarkers so that a later refresh can
            // retry after a failure.
            markerRequestSubscription.DisposeSafe();
            markerRequestSubscription = null;
            Debug.LogException(e);
        }
        
        private void OnPlayersException(Exception e)
        {
            playerRequestSubscription.DisposeSafe();
            playerRequestSubscription = null;
            Debug.LogException(e);
        }

        private void OnMarkersReceived(MarkersEntity markers)
        {
            // The handle is cleared before any retry below, because otherwise RefreshMarkers(true)
            // would hit the pending-request guard and return without sending anything.
            markerRequestSubscription.DisposeSafe();
            markerRequestSubscription = null;
            
            var newMarkers = markers.Markers;
            MarkersSeen = markers.Markers.Count;
            
            if (MarkersSeen > MarkerCapacity)
            {
                // Dividing by the square root of 2 halves the scanned area. For example 400
                // becomes about 282.8, which is sent as 282 after the int cast. This response is
                // dropped, and the existing markers stay until the smaller request answers.
                ScanRadius /= Mathf.Sqrt(2);
                RefreshMarkers(true);
                return;
            }

            if (MarkersSeen < 20 && ScanRadius * 2 <= maxMarkerRadius)
            {
                // Each sparse response doubles the radius again while it stays within
                // maxMarkerRadius, for example 100 → 200 → 400.
                ScanRadius *= 2;
                // The wider request is sent, but the current sparse response is still applied
                // below.
                RefreshMarkers(true);
            }
            
            RefreshMarkers(newMarkers,
                markerEntities,
                mapMarkerViews,
                m => m.Uuid,
                markerEntityComparer,
                mapMarkerFactory
            );
        }

        /// <summary>
        /// The chest list has only one entry, so the diff removes every other marker currently
        /// shown. The fixed chest uuid means a repeat call goes down the update path and does not
        /// create a second chest view.
        /// </summary>
        private void OnTutorialChestReceived(MarkersEntity markers)
        {
            markerRequestSubscription.DisposeSafe();
            markerRequestSubscription = null;
            
            RefreshMarkers(markers.Markers,
                markerEntities,
                mapMarkerViews,
                m => m.Uuid,
                markerEntityComparer,
                mapMarkerFactory
            );
        }

        private void OnPlayersReceived(MarkersEntity markers)
        {
            playerRequestSubscription.DisposeSafe();
            playerRequestSubscription = null;

            //Hack: filter our id so we dont duplicate
            var me = markers.Players.Find(p => p.PlayerId == playerGetter().PlayerId);
            // The player list is changed in place so that the local player gets no marker of its
            // own.
            markers.Players.Remove(me);
            RefreshMarkers(markers.Players,
                playerEntities,
                mapPlayerViews,
                p => p.PlayerId,
                playerMarkerEntityComparer,
                mapPlayerFactory
            );
        }

        /// <summary>
        /// Works as a set diff. Current models whose key is missing from the incoming list are
        /// deleted, and each incoming entity then either updates an existing key or creates a view.
        /// The comparer matches entities by key only, so an incoming object with the same id counts
        /// as present even if its other fields changed. A null list removes every marker. If one
        /// key appears twice in the list, the first creates the view and the second updates it.
        /// </summary>
        private void RefreshMarkers<TModel, TView>(IList<TModel> entities, IDictionary<string, TModel> modelDictionary,
            IDictionary<string, TView> viewDictionary, Func<TModel, string> keyFunc, IEqualityComparer<TModel> comparer,
            IViewFactory<TView, TModel> factory) where TView : IView<TModel>
        {
            var toDelete = new HashSet<TModel>(modelDictionary.Values, comparer);
            if (entities != null)
            {
                toDelete.ExceptWith(entities);
            }

            foreach (var model in toDelete)
            {
                var key = keyFunc(model);
                RemoveMarker(modelDictionary, viewDictionary, key);
            }
            
            if (entities != null)
            {
                foreach (var entity in entities)
                {
                    var key = keyFunc(entity);
                    if (modelDictionary.ContainsKey(key))
                    {
                        UpdateMarker(modelDictionary, viewDictionary, key, entity);
                    }
                    else
                    {
                        CreateMarker(modelDictionary, viewDictionary, factory, key, entity);
                    }
                }
            }
        }

        private static void CreateMarker<TModel, TView>(IDictionary<string, TModel> modelDictionary,
            IDictionary<string, TView> viewDictionary,
            IViewFactory<TView, TModel> factory, string key, TModel entity)
            where TView : IView<TModel>
        {
            // The view is stored in both dictionaries before its first Refresh, so a lookup by key
            // during that refresh already finds it.
            var marker = factory.Create(entity);
            viewDictionary[key] = marker;
            modelDictionary[key] = entity;
            marker.Refresh(entity);
        }

        private static void UpdateMarker<TModel, TView>(IDictionary<string, TModel> modelDictionary, IDictionary<string, TView> viewDictionary, string key,
            TModel entity) where TView : IView<TModel>
        {
            // The model is replaced even when no view exists under the key, so model data can be
            // present without a view.
            modelDictionary[key] = entity;
            if (viewDictionary.ContainsKey(key))
            {
                viewDictionary[key].Refresh(entity);
            }
        }

        private static void RemoveMarker<TModel, TView>(IDictionary<string, TModel> modelDictionary,
            IDictionary<string, TView> viewDictionary, string key)
            where TView : IView<TModel>
        {
            // The view indexer throws if the key is absent, so callers must pass a key that was
            // created here.
            viewDictionary[key].Delete();
            viewDictionary.Remove(key);
            modelDictionary.Remove(key);
        }

        public event Action<MapMarkerView, MarkerEntity> MapMarkerPressed;
        public event Action<MapPlayerView, PlayerMarkerEntity> MapPlayerPressed;

        public void ProcessClick(Ray screenPointToRay)
        {
            CheckMarkerClick(screenPointToRay, MapMarkerPressed, MapMarkerLayer, markerEntities);
            CheckMarkerClick(screenPointToRay, MapPlayerPressed, MapPlayerLayer, playerEntities);
        }

        private void CheckMarkerClick<TV, TM>(Ray screenPointToRay, Action<TV, TM> eventToFire, string layerName,
            IDictionary<string, TM> models) where TV : IView<TM>
        {
            // With no subscriber there is nothing to report, so the raycast is skipped entirely.
            if (eventToFire == null) return;

            // The ray is limited to maxMarkerRadius in length and to the one named layer, and it
            // also hits trigger colliders.
            if (!Physics.Raycast(screenPointToRay, out var hitInfo, maxMarkerRadius, 
                LayerMask.GetMask(layerName),
                QueryTriggerInteraction.Collide)) return;
            var obj = hitInfo.collider.gameObject;
            if (TryFireClickEvent(eventToFire, models, obj)) return;
            // The collider may sit on a child object, so each ancestor is checked in turn until
            // one has the view component.
            for (var iter = obj.transform.parent;
                iter != null;
                iter = iter.parent)
                if (TryFireClickEvent(eventToFire, models, iter.gameObject))
                    return;

            Debug.LogWarning($"object was pressed but it's not a {typeof(TV).Name}");
        }

        private static bool TryFireClickEvent<TV, TM>(Action<TV, TM> eventToFire, IDictionary<string, TM> models, GameObject clickedObject) 
            where TV : IView<TM>
        {
            
            var view = clickedObject.GetComponent<TV>();
            if (view == null) return false;
            // The view's Id must be present in the model dictionary, because the indexer throws on
            // a missing key.
            eventToFire(view, models[view.Id]);
            return true;
        }

        public void RemoveMapMarker(MarkerEntity entity, PurchaseEntity reward)
        {
            RemoveMarker(markerEntities, mapMarkerViews, entity.Uuid);
        }

        public void UpdateMapMarker(MarkerEntity entity, PurchaseEntity reward)
        {
            UpdateMarker(markerEntities, mapMarkerViews, entity.Uuid, entity);
        }

        public MapMarkerView GetView(MarkerEntity markerEntity)
        {
            // Throws if no view exists for this uuid.
            return mapMarkerViews[markerEntity.Uuid];
        }

        public void CreateTutorialChest(GeoCoordinate currentLngLat, IStorage storage)
        {
            if (NeedToShowChest(storage))
                OnTutorialChestReceived(TutorialPurchaceToMarkers(currentLngLat));
        }

        /// <summary>
        /// Returns true when any of four tutorial stages has its start step completed but its end
        /// step not yet completed. The stages are checked in order: first battle, ship upgrade,
        /// engine upgrade, armor upgrade.
        /// </summary>
        private static bool NeedToShowChest(IStorage storage)
        {
            if (!storage.TutorialStepCompleted(TutorialScenarios.Step.FirstBattleEnd)
                && storage.TutorialStepCompleted(TutorialScenarios.Step.FirstBattleStart))
            {
                return true;
            }
			if (!storage.TutorialStepCompleted(TutorialScenarios.Step.UpgradeShipEnd)
			          && storage.TutorialStepCompleted(TutorialScenarios.Step.UpgradeShipStart))
			{
				return true;
			}
			if (!storage.TutorialStepCompleted(TutorialScenarios.Step.UpgradeEngineEnd)
			          && storage.TutorialStepCompleted(TutorialScenarios.Step.UpgradeEngineStart))
			{
				return true;
			}
			if (!storage.TutorialStepCompleted(TutorialScenarios.Step.UpgradeArmorEnd)
			          && storage.TutorialStepCompleted(TutorialScenarios.Step.UpgradeArmorStart))
			{
				return true;
			}
			return false;
        }

        private TutorialMarkerEntity tutorialMarkerEntity;
        private const string TutorialChestId = "local-uuid";
        
        /// <summary>
        /// Assigned to ExpiresAtMinutes of the tutorial box.
        /// </summary>
        private const int TutorialExpiresFlag = -1;

        private MarkersEntity TutorialPurchaceToMarkers(GeoCoordinate currentLngLat)
        {
            // From battle 5 onward the chest uses rank 4, which gets the larger contents in
            // GetTutorialBoxDef; before that it uses rank 1.
            var rankId = TutorialScenarios.BattleIdCurrent >= 5 ? 4 : 1;
            var angle = Random.Range(0, 360);
            // The offset vector has length 30 for any angle because cos² + sin² = 1. It is
            // converted with MetersToLatLon before being added to the position.
            currentLngLat +=
                new Vector2(Mathf.Cos(angle) * 30, Mathf.Sin(angle) * 30).MetersToLatLon();
            
            tutorialMarkerEntity = new TutorialMarkerEntity
            {
                RankId = rankId,
                Uuid = TutorialChestId,
                Lat = currentLngLat.Latitude,
                Lng = currentLngLat.Longitude,
                RankedContents = GetTutorialBoxDef(rankId),
                StepId = TutorialScenarios.BattleIdCurrent - 1
            };

            return new MarkersEntity
            {
                Markers = new List<MarkerEntity>
                {
                    tutorialMarkerEntity
                }
            };
        }
        
        private RankedBoxEntity GetTutorialBoxDef(int boxRankId)
        {
            var boxDefEntity = new BoxDefEntity();
            // Ranks below 4 give 7 to 9 of Resource1 and exactly one R1. Otherwise the box holds
            // 30 to 36 of Resource1 and one each of R1, R2 and R3.
            if (boxRankId < 4)
            {
                boxDefEntity.BoxRankId = boxRankId;
                boxDefEntity.Resource1Value = new IntRangeEntity(7, 9);
                boxDefEntity.R1Value = new IntRangeEntity(1, 1);
                boxDefEntity.R2Value = new IntRangeEntity(0, 0);
                boxDefEntity.R3Value = new IntRangeEntity(0, 0);

            }
            else
            {
                boxDefEntity.BoxRankId = boxRankId;
                boxDefEntity.Resource1Value = new IntRangeEntity(30, 36);
                boxDefEntity.R1Value = new IntRangeEntity(1, 1);
                boxDefEntity.R2Value = new IntRangeEntity(1, 1);
                boxDefEntity.R3Value = new IntRangeEntity(1, 1);
            }

            // These fields are set the same way for every rank: no Resource2, no energy change and
            // no cost.
            boxDefEntity.Resource2Value = new IntRangeEntity(0, 0);
            boxDefEntity.EnergyDiff = 0;
            boxDefEntity.Resouce2Cost = 0;
            boxDefEntity.ExpiresAtMinutes = TutorialExpiresFlag;

            var rankedBoxEntity = new RankedBoxEntity
            {
                CollectionRankId = 1, BoxContents = boxDefEntity
            };
            return rankedBoxEntity;
        }
    }
}
