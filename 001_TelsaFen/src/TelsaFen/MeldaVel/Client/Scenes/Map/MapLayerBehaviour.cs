/*
 * Drives the map screen's overlay: it keeps the map markers for chests, other players, a tutorial
 * chest and the device's own player in sync, and it shows the player's energy and map-visibility
 * state. Callers feed it device positions, compass angles and server entities. It keeps markers in
 * dictionaries keyed by object id, eases them toward their target positions every frame, and turns
 * each marker's range and click events into the MarkerHolder streams it exposes. Texture and
 * request subscriptions go into one list that OnEnable fills and OnDisable disposes.
 * RefreshPlayerSelf loads the player's energy, which a one-second timer then counts down on
 * screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using TelsaFen.MeldaVel.Client.Models;
using TelsaFen.MeldaVel.Client.Net.Http;
using TelsaFen.MeldaVel.Client.Scenes.Inbox;
using TelsaFen.MeldaVel.Client.Scenes.Map.Models;
using TelsaFen.MeldaVel.Client.Scenes.Map.Views;
using TelsaFen.MeldaVel.Client.Settings;
using TelsaFen.MeldaVel.Client.Sources.Scenes.Main;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Markers;
using TelsaFen.MeldaVel.Protocol.Players;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using MarkerEntity = TelsaFen.MeldaVel.Protocol.Markers.MarkerEntity;

namespace TelsaFen.MeldaVel.Client.Scenes.Map

{
  public class MapLayerBehaviour : MonoBehaviour
  {
    /// <summary>
    /// Distance threshold passed to CheckIfReady for every chest, tutorial chest and player marker,
    /// so chests and players share one reach.
    /// </summary>
    public const double OpenChestRange = 0.016;
    
    /// <summary>
    /// Fixed notification id, so cancelling and rescheduling under it leaves at most one pending
    /// energy notification.
    /// </summary>
    private const int EnergyNotifyId = 8192;
    /// <summary>
    /// Argument handed to CropTexture for every avatar image fetched from an ImageUrl.
    /// </summary>
    private const int CropSize = 128;

    /// <summary>
    /// Applied as the _MainTex scale in FixPlayerMarkerShader. With the offset below, a UV of u
    /// samples 1.2u - 0.1, so 0 maps to -0.1 and 1 maps to 1.1, and the avatar is sampled over a
    /// range 0.1 wider on each side.
    /// </summary>
    private const float PlayerTextureTilingValue = 1.2f;

    private const float PlayerTextureOffsetValue = -0.1f;

    [SerializeField] private Text titleText;
    [SerializeField] private Transform canvasTransform;
    [SerializeField] private Shader playerShader;
    [SerializeField] private Shader chestShader;
    [SerializeField] private Texture2D maskTexture;

    [SerializeField] private Transform tapButtontransform;
    [SerializeField] private Toggle visibilityToggle;
    [SerializeField] private Animator visibilityAnimator;

    [SerializeField] private Image energyNotAvailableImage;
    [SerializeField] private Slider energySlider;
    [SerializeField] private Text energyText;
    [SerializeField] private Text energyTimeText;
    [SerializeField] private GameObject energyFullObject;
    [SerializeField] private GameObject energyChargingObject;

    [SerializeField] private GameObject notifyBadgeLayout;

    [SerializeField] private NoEnergyLayerBehaviour noEnergyLayer;
    [SerializeField] private RankedRewardLayerBehaviour rankedRewardLayer;

    [SerializeField] private MessageLayerBehaviour messageLayer;

    /// <summary>
    /// Chest markers keyed by ObjectId. The tutorial chest is held apart in tutorialMarker and is
    /// never stored here.
    /// </summary>
    private readonly Dictionary<string, MarkerMapObject> markerObjects = new Dictionary<string, MarkerMapObject>();
    /// <summary>
    /// Other players' markers keyed by ObjectId. The device's own marker lives in playerMarker
    /// instead.
    /// </summary>
    private readonly Dictionary<string, PlayerMapObject> playerObjects = new Dictionary<string, PlayerMapObject>();
    private readonly ISubject<MarkerHolder> onMapObjectInRangeSubject = new Subject<MarkerHolder>();
    private readonly ISubject<MarkerHolder> onMapObjectOutOfRangeSubject = new Subject<MarkerHolder>();
    private readonly ISubject<MarkerHolder> onMapObjectOpenSubject = new Subject<MarkerHolder>();
    private readonly ISubject<bool> onVisibilityChangedSubject = new Subject<bool>();
    /// <summary>
    /// Every subscription made while the layer is enabled, disposed and cleared together in
    /// OnDisable.
    /// </summary>
    private readonly List<IDisposable> subscriptions = new List<IDisposable>();
    
    [SerializeField] private PermissionsLayerBehaviour cameraPermissionsLayerBehaviour;

    /// <summary>
    /// Target position for the own marker. Update eases playerMarker toward it rather than jumping
    /// there.
    /// </summary>
    private Vector2 realPosition;
    /// <summary>
    /// Stays null until the first GetSelfRequest response reaches RenderEnergy.
    /// </summary>
    private PlayerEntity currentPlayerOrNull;
    private OnlineMapsMarker playerMarker;
    private PlayerMarkerEntity playerMarkerEntity;
    
    private MarkerMapObject tutorialMarker;

    /// <summary>
    /// Seconds until the next energy refresh. RenderEnergy sets it and the one-second timer
    /// decrements it.
    /// </summary>
    private long currentEnergyRefreshesIn;

    private IDisposable timerHandle;

    private void OnEnable()
    {
      var ss = StorageImpl.Instance;
      var c = Util.Messages.UnsafeInstance(null).Catalog;
      titleText.text = c.GetString("Map");
      // Starts an asynchronous self request. Energy widgets update only when it answers.
      RefreshPlayerSelf();
      if (ss.VisibleOnMap)
      {
        // Both branches show the toggle. Only its state and the Fast animator trigger differ.
        visibilityToggle.isOn = true;
        visibilityToggle.gameObject.SetActive(true);
        visibilityAnimator.SetTrigger("FastOn");
      }
      else
      {
        visibilityToggle.isOn = false;
        visibilityToggle.gameObject.SetActive(true);
        visibilityAnimator.SetTrigger("FastOff");
      }

      //for map zooming
      subscriptions.Add(
        OnlineMapsTileSetControl.instance.OnMArkersUpdatedReciever.Subscribe(
          r =>
          {
            // Every time the map redraws its markers, all marker materials are reset to the chest
            // shader with default tiling. The player shader is then applied again to markers with
            // avatar images. The order matters, because the reset would otherwise wipe out the
            // player look.
            var mats = OnlineMapsTileSetControl.instance.markersRenderer.materials;
            foreach (var mat in mats)
            {
              mat.shader = chestShader;
              mat.SetTextureOffset("_MainTex", Vector2.zero);
              mat.SetTextureScale("_MainTex", Vector2.one);
            }

            if (playerMarkerEntity != null && playerMarker != null)
            {
              if (!String.IsNullOrEmpty(playerMarkerEntity.ImageUrl))
              {
                // The own marker is passed with isEnemy false. Other players below use the default
                // of true.
                FixPlayerMarkerShader(playerMarker, false);
              }
            }

            foreach (var playerMarker in playerObjects.Values)
            {
              if (!String.IsNullOrEmpty(playerMarker.Entity.ImageUrl))
              {
                FixPlayerMarkerShader(playerMarker.Marker);
              }
            }
          })
        );
      
      subscriptions.Add(
        messageLayer.ApplyReceiver.Subscribe(OnMessageLayerApplyClick)
      );
      
      subscriptions.Add(
        messageLayer.CancelReceiver.Subscribe(OnMessageLayerCancelClick)
      );

      // Handle kept apart from subscriptions and disposed in OnDisable.
      timerHandle = RefreshEnergyTimerEachSecond();
    }

    private void Update()
    {
      if (playerMarker != null)
      {
        // Fraction of the remaining distance covered each frame. At 60 fps, deltaTime is about
        // 0.0167, so the marker moves about 1.7% of the gap per frame and eases out smoothly.
        var lerpValue = Time.deltaTime * 1.0f;
        var position = Vector2.Lerp(playerMarker.position, realPosition, lerpValue);

        playerMarker.position = position;
      }

      if (playerObjects != null)
      {
        foreach (var player in playerObjects.Values)
        {
          // Other players ease at half the own marker's rate.
          player.Marker.position = Vector2.Lerp(player.Marker.position, player.RealPosition, Time.deltaTime*0.5f);
          player.Update();
        }
      }

      // Redraws the map every frame so the eased positions show.
      OnlineMaps.instance.Redraw();
    }

    [UsedImplicitly]
    private void OnDisable()
    {
      // https://unity3d.com/ru/learn/tutorials/topics/best-practices/COMPONENT-DESTROY-problem
      foreach (var subscription in subscriptions)
      {
        if (subscription != null)
        {
          subscription.Dispose();
        }
      }

      // Clearing the list lets the next OnEnable start fresh instead of disposing already disposed
      // handles again.
      subscriptions.Clear();
      timerHandle.Dispose();
    }


    public void ShowTapButton()
    {
      tapButtontransform.gameObject.SetActive(true);
    }

    public void HideTapButton()
    {
      tapButtontransform.gameObject.SetActive(false);
    }

    public void HideLayer()
    {
      gameObject.SetActive(false);
    }

    public void RenderLayer()
    {
      gameObject.SetActive(true);
      // Same visibility setup as OnEnable, for when the layer is shown again through this call.
      RefreshPlayerSelf();
      var ss = StorageImpl.Instance;
      if (ss.VisibleOnMap)
      {
        visibilityToggle.isOn = true;
        visibilityToggle.gameObject.SetActive(true);
        visibilityAnimator.SetTrigger("FastOn");
      }
      else
      {
        visibilityToggle.isOn = false;
        visibilityToggle.gameObject.SetActive(true);
        visibilityAnimator.SetTrigger("FastOff");
      }
    }

    public void RenderMessageLayer(PlayerMarkerEntity chatOpponent)
    {
      GameObjects.Active(messageLayer.gameObject);
      messageLayer.RenderCompose(chatOpponent);
    }
    
    public void NotifyBadgeActive(bool isActive)
    {
      if (isActive)
      {
        GameObjects.Active(notifyBadgeLayout);
      }
      else
      {
        GameObjects.NotActive(notifyBadgeLayout);
      }
    }

    public void UpdateDevicePosition(Vector2 newPosition)
    {
      // Only the target is stored here. Update moves the visible marker toward it.
      realPosition = newPosition;

      if (playerMarker == null)
      {
        // The marker is created on the first call only. Until UpdateCurrentPlayerMarkerEntity
        // supplies another texture, it shows creature type 0.
        playerMarker = OnlineMaps.instance.AddMarker(realPosition, 0, null, string.Empty);
        subscriptions.Add(
          Creatures
            .FetchCreatureTextureForTypeId(0)
            .Subscribe(
              t =>
              {
                playerMarker.texture = t;
                playerMarker.scale = 0.7f;
                playerMarker.align = OnlineMapsAlign.Center;
              }
            ));
      }
    }

    public void CreateOrUpdate(long playerIndexId, MarkerMapObject mapObject)
    {
      // An existing entry with this id is destroyed and removed first, so the Add below cannot
      // throw a duplicate-key error.
      if (markerObjects.ContainsKey(mapObject.ObjectId))
      {
        RemoveIfExists(mapObject.ObjectId);
      }

      markerObjects.Add(mapObject.ObjectId, mapObject);
      
      // Unclaimed chests show a pin texture chosen by rank. Claimed ones show the claimer's
      // creature, marked as enemy when the claimer's PlayerIndexId differs from the caller's id.
      if (mapObject.Entity.CurrentClaimer == null)
      {
        subscriptions.Add(
          Meta.FetchChestPinTextureForRankId(mapObject.Entity.RankId).Subscribe(
            r => { mapObject.Marker.texture = r; }));
      }
      else
      {
        var isEnemy = mapObject.Entity.CurrentClaimer.PlayerIndexId != playerIndexId;
        var claimerChar = mapObject.Entity.CurrentClaimer.CharacterType;
        
        subscriptions.Add(
          Creatures.FetchCreatureTextureForTypeId(claimerChar, isEnemy).Subscribe(
            r => { mapObject.Marker.texture = r; }
          ));
      }

      // The chest is forwarded in the marker slot of MarkerHolder, with the player slot left null.
      mapObject.OnInRangeReceiver.Subscribe(r => { onMapObjectInRangeSubject.OnNext(new MarkerHolder(r, null)); });
      mapObject.OnOutOfRangeReceiver.Subscribe(r => { onMapObjectOutOfRangeSubject.OnNext(new MarkerHolder(r, null)); });
      mapObject.OnClickToOpenReceiver.Subscribe(r => { onMapObjectOpenSubject.OnNext(new MarkerHolder(r, null)); });
    }

    /// <summary>
    /// The tutorial chest is kept out of markerObjects, so ClearOutOfDateMarkers never removes it.
    /// Only ClearAllMarkers does.
    /// </summary>
    public void CreateOrUpdateTutorial(MarkerMapObject mapObject)
    {
      // An earlier tutorial marker is destroyed here only when its Uuid matches the new one's.
      if (tutorialMarker != null && tutorialMarker.Entity.Uuid == mapObject.Entity.Uuid)
      {
        tutorialMarker.DestroySelf();
      }

      tutorialMarker = mapObject;

      subscriptions.Add(
        Meta.FetchChestPinTextureForRankId(mapObject.Entity.RankId).Subscribe(
          r => { mapObject.Marker.texture = r; }
        ));

      mapObject.OnInRangeReceiver.Subscribe(r => { onMapObjectInRangeSubject.OnNext(new MarkerHolder(r, null)); });
      mapObject.OnOutOfRangeReceiver.Subscribe(r => { onMapObjectOutOfRangeSubject.OnNext(new MarkerHolder(r, null)); });
      mapObject.OnClickToOpenReceiver.Subscribe(r => { onMapObjectOpenSubject.OnNext(new MarkerHolder(r, null)); });


      // Range is checked at once against the last device position, so range events can fire before
      // the next UpdateMarkerInfo call.
      mapObject.CheckIfReady(realPosition, OpenChestRange);
    }

    public void UpdateTutorialChestLocation(Vector2 loc)
    {
      if (tutorialMarker != null)
      {
        if (tutorialMarker.Marker != null)
        {
          tutorialMarker.Marker.position = loc;
        }
      }
    }

    public void UpdateCurrentPlayerMarkerEntity(PlayerMarkerEntity player)
    {
      // The entity is stored even when no marker exists yet, because the marker-update handler in
      // OnEnable reads it to decide on the player shader.
      playerMarkerEntity = player;

      if (playerMarker != null)
      {
        // With no ImageUrl the creature texture for the character type is used. Otherwise the
        // avatar is fetched and cropped. A null texture leaves the current one in place.
        if (String.IsNullOrEmpty(player.ImageUrl))
        {
          subscriptions.Add(
            Creatures
              .FetchCreatureTextureForTypeId(player.CharacterType)
              .Subscribe(t =>
              {
                if (null != t)
                {
                  playerMarker.texture = t;
                  playerMarker.scale = 0.7f;
                  playerMarker.align = OnlineMapsAlign.Center;
                }
              }));
        }
        else
        {
          subscriptions.Add(
            AvatarController.FetchPlayerMarkerTexture(player.ImageUrl)
              .Subscribe(t =>
              {
                if (null != t)
                {
                  playerMarker.texture = t.CropTexture(CropSize);
                  playerMarker.scale = 0.7f;
                  playerMarker.align = OnlineMapsAlign.Center;
                }
              }));
        }
      }
    }

    public void CreatePlayerMarker(PlayerMapObject mapObject)
    {
      // Dictionary.Add throws on a duplicate ObjectId. ContainsPlayer lets callers check first.
      playerObjects.Add(mapObject.ObjectId, mapObject);

      if (String.IsNullOrEmpty(mapObject.Entity.ImageUrl))
      {
        subscriptions.Add(
          Creatures
            .FetchCreatureTextureForTypeId(mapObject.Entity.CharacterType, true)
            .Subscribe(
              r => { mapObject.Marker.texture = r; }));
      }
      else
      {
        subscriptions.Add(
          AvatarController.FetchPlayerMarkerTexture(mapObject.Entity.ImageUrl)
            .Subscribe(
              r => { mapObject.Marker.texture = r.CropTexture(CropSize); }));
      }

      // Players are forwarded in the player slot of MarkerHolder, the reverse of chests.
      mapObject.OnInRangeReceiver.Subscribe(r => { onMapObjectInRangeSubject.OnNext(new MarkerHolder(null, r)); });
      mapObject.OnOutOfRangeReceiver.Subscribe(r => { onMapObjectOutOfRangeSubject.OnNext(new MarkerHolder(null, r)); });
      mapObject.OnClickToOpenReceiver.Subscribe(r => { onMapObjectOpenSubject.OnNext(new MarkerHolder(null, r)); });
    }

    /// <summary>
    /// Finds the renderer material whose main texture is the marker's texture. If none matches, for
    /// example before the texture has loaded, nothing changes.
    /// </summary>
    public void FixPlayerMarkerShader(OnlineMapsMarker player, bool isEnemy = true)
    {
      var tex = player.texture;
      var mats = OnlineMapsTileSetControl.instance.markersRenderer.materials;
      var material = mats.ToList().FirstOrDefault(o => o.mainTexture == tex);

      if (null != material)
      {
        material.shader = playerShader;
        material.SetTexture("_Mask", maskTexture);
        // The paint texture always comes from creature type 0, with isEnemy choosing its variant.
        subscriptions.Add(
          Creatures.FetchCreatureTextureForTypeId(0, isEnemy)
            .Subscribe(r => { material.SetTexture("_PaintTex", r); }));
        material.SetTextureScale("_MainTex", new Vector2(PlayerTextureTilingValue, PlayerTextureTilingValue));
        material.SetTextureOffset("_MainTex", new Vector2(PlayerTextureOffsetValue, PlayerTextureOffsetValue));
      }
    }

    public void UpdatePlayerMarker(PlayerMarkerEntity entity)
    {
      // Players not already on the map are ignored here. CreatePlayerMarker adds them.
      var key = PlayerMapObject.ObjectIdFor(entity);
      if (playerObjects.ContainsKey(key))
      {
        var mapObject = playerObjects[key];
        // x takes longitude and y takes latitude, both narrowed from double to float. Only the
        // target changes, and Update eases the marker there.
        var newPosition = new Vector2((float) entity.Lng, (float) entity.Lat);
        mapObject.RealPosition = newPosition;
      }
    }

    public bool ContainsPlayer(string objectId)
    {
      return playerObjects.ContainsKey(objectId);
    }
		
    public bool ContainsMarker(string objectId)
    {
      return markerObjects.ContainsKey(objectId);
    }

    /// <summary>
    /// True when any chest in markerObjects is claimed by the last selected creature. The tutorial
    /// chest is not checked.
    /// </summary>
    public bool IsCurrentCreatureOnClaim()
    {
      var lscId = StorageImpl.Instance.LastSelectedCreatureId;
      return markerObjects.Any(m => m.Value.Entity.CurrentClaimer != null &&
                                    m.Value.Entity.CurrentClaimer.CreatureIndexId == lscId);
    }

    /// <summary>
    /// The key is looked up in both dictionaries, so one id present in both removes both objects.
    /// </summary>
    public void RemoveIfExists(string key)
    {
      if (markerObjects.ContainsKey(key) && markerObjects[key] != null)
      {
        markerObjects[key].DestroySelf();
        markerObjects.Remove(key);
      }

      if (playerObjects.ContainsKey(key) && playerObjects[key] != null)
      {
        playerObjects[key].DestroySelf();
        playerObjects.Remove(key);
      }
    }

    public void ClearOutOfDateMarkers(List<MarkerEntity> markers)
    {
      // Keys are copied first because RemoveIfExists removes entries while the loop runs. For
      // example, with {a, b} on the map and server ids {b, c}, only a is removed. c is not added
      // here.
      var currentMarkersId = new List<string>();
      currentMarkersId.AddRange(markerObjects.Keys);

      foreach (var k in currentMarkersId)
      {
        if (markers.All(m => MarkerMapObject.ObjectIdFor(m) != k))
        {
          RemoveIfExists(k);
        }
      }
    }

    public void ClearOutOfDatePlayers(List<PlayerMarkerEntity> players)
    {
      var currentMarkersId = new List<string>();
      currentMarkersId.AddRange(playerObjects.Keys);

      foreach (var k in currentMarkersId)
      {
        if (players.All(m => PlayerMapObject.ObjectIdFor(m) != k))
        {
          RemoveIfExists(k);
        }
      }
    }

    /// <summary>
    /// Removes every chest and the tutorial chest. Player markers stay.
    /// </summary>
    public void ClearAllMarkers()
    {
      if (markerObjects.IsNullOrEmpty() == false)
      {
        var currentMarkersId = new List<string>(markerObjects.Keys);

        foreach (var k in currentMarkersId)
        {
          markerObjects[k].DestroySelf();
          markerObjects.Remove(k);
        }
      }

      if (tutorialMarker != null)
      {
        tutorialMarker.DestroySelf();
        tutorialMarker = null;
      }
    }

    public void UpdateMarkerInfo(Vector2 selfPoint)
    {
      // Refreshes each chest's and player's info from the device point, then tests whether it is
      // within OpenChestRange.
      foreach (var markerId in markerObjects.Keys)
      {
        markerObjects[markerId].UpdateInfoFrom(selfPoint);
        markerObjects[markerId].CheckIfReady(selfPoint, OpenChestRange);
      }

      foreach (var playerId in playerObjects.Keys)
      {
        playerObjects[playerId].UpdateInfoFrom(selfPoint);
        playerObjects[playerId].CheckIfReady(selfPoint, OpenChestRange);
      }
    }

    public void UpdateCompassValue(float angle)
    {
      // Rotates the own marker and every other marker by the same compass angle.
      if (playerMarker != null)
      {
        playerMarker.rotation = angle;
      }

      foreach (var id in markerObjects.Keys)
      {
        markerObjects[id].UpdateAngle(angle);
      }

      foreach (var id in playerObjects.Keys)
      {
        playerObjects[id].UpdateAngle(angle);
      }


      if (tutorialMarker != null && tutorialMarker.Marker != null)
      {
        tutorialMarker.UpdateAngle(angle);
      }
    }


    public void RefreshPlayerSelf()
    {
      // Stays true until RenderEnergy receives the response. If the request fails, the exception
      // is only logged and the flag stays true.
      IsSelfRefreshing = true;

      subscriptions.Add(
        new GetSelfRequest()
          .Execute(true)
          .Subscribe(
            RenderEnergy,
            e => { Debug.LogException(e); })
      );
    }

    public void OnInnerNotifyBadgeClick()
    {
      HudStateController.LoadScene(typeof(InboxBehaviour));
    }
    
    /// <summary>
    /// Stores the new state, plays the matching animation, then tells subscribers the toggle value.
    /// </summary>
    public void OnVisibilityToggleValueChanged()
    {
      var ss = StorageImpl.Instance;

      if (visibilityToggle.isOn)
      {
        visibilityAnimator.SetTrigger("On");
        ss.VisibleOnMap = true;
      }
      else
      {
        visibilityAnimator.SetTrigger("Off");
        ss.VisibleOnMap = false;
      }

      onVisibilityChangedSubject.OnNext(visibilityToggle.isOn);
    }
    
    private void OnMessageLayerApplyClick(MessageLayerBehaviour behaviour)
    {
      // The private message is sent without waiting for a reply, and the compose layer is hidden
      // at once whatever the result.
      var opponent = behaviour.OpponentMarker;
      var model = new PlayerMessageEntity()
      {
        MessageType = PlayerMessageType.PrivateType,
        Message = behaviour.ContentText
      };
      var request = new PutInboxPrivateRequest(opponent.PlayerId, model);
      request.Execute(true).FireAndForget();
      GameObjects.NotActive(messageLayer.gameObject);

      // Without a self response CurrentPlayerOrNull is null, and the message is tracked as false.
      if (CurrentPlayerOrNull == null || String.IsNullOrEmpty(CurrentPlayerOrNull.PlayerFacebookId))
      {
        Services.Analytics.AnalyticsWrapper.TrackExecuteMessage(false);
      } 
      else 
      {
        Services.Analytics.AnalyticsWrapper.TrackExecuteMessage(true);
      }
    }
    private void OnMessageLayerCancelClick(MessageLayerBehaviour behaviour)
    {
      GameObjects.NotActive(messageLayer.gameObject);
    }

    public IObservable<MarkerHolder> OnMapObjectInRangeReciever { get { return onMapObjectInRangeSubject; } }
    public IObservable<MarkerHolder> OnMapObjectOutOfRangeReciever { get { return onMapObjectOutOfRangeSubject; } }
    public IObservable<MarkerHolder> OnMapObjectOpenReciever { get { return onMapObjectOpenSubject; } }
    public IObservable<bool> OnVisibilityChangedReciever { get { return onVisibilityChangedSubject; } }

    public Transform CanvasRoot { get { return canvasTransform; } }
    public OnlineMapsMarker PlayerMarker { get { return playerMarker; } }

    public bool IsVisible
    {
      get { return visibilityToggle.isOn; }
      set { visibilityToggle.isOn = value; }
    }

    public NoEnergyLayerBehaviour NoEnergyLayer { get { return noEnergyLayer; } }
    public RankedRewardLayerBehaviour RankedRewardLayer { get { return rankedRewardLayer; } }

    public PlayerEntity CurrentPlayerOrNull { get { return currentPlayerOrNull; } }

    public bool IsSelfRefreshing { get; private set; }

    public int CurrentPlayerEnergyUnsafe()
    {
      // Returns 0 until a self response arrives. Energy is cast to int.
      return currentPlayerOrNull != null ? (int) currentPlayerOrNull.Energy.CurrentEnergy : 0;
    }

    public bool TutorialChestExists
    {
      get { return !(null == tutorialMarker); }
    }

    public PermissionsLayerBehaviour CameraPermissionsLayerBehaviour { get { return cameraPermissionsLayerBehaviour; } }
    
    /// <summary>
    /// Runs on each self response. For example, CurrentEnergy 3 of RootEnergy 10 shows "3/10" and a
    /// slider value of 0.3.
    /// </summary>
    private void RenderEnergy(PlayerEntity player)
    {
      IsSelfRefreshing = false;

      currentPlayerOrNull = player;

      energyText.text = string.Format("{0}/{1}", player.Energy.CurrentEnergy, player.Energy.RootEnergy);
      energySlider.value = 1.0f*player.Energy.CurrentEnergy/player.Energy.RootEnergy;

      // The empty-energy image is switched on at zero energy and off when CurrentEnergy is above
      // zero.
      if (player.Energy.CurrentEnergy == 0 && null != energyNotAvailableImage)
      {
        GameObjects.Active(energyNotAvailableImage.gameObject);
      }
      else if (null != energyNotAvailableImage)
      {
        GameObjects.NotActive(energyNotAvailableImage.gameObject);
      }

      // At full energy the countdown is hidden. Otherwise the notification is rescheduled and the
      // countdown restarts from RefreshesIn.
      if (player.Energy.RootEnergy == player.Energy.CurrentEnergy)
      {
        GameObjects.NotActive(energyTimeText.gameObject);
        GameObjects.NotActive(energyChargingObject.gameObject);
        GameObjects.Active(energyFullObject.gameObject);
      }
      else
      {
        ReScheduleEnergyNotifications((int) player.Energy.RefreshesIn);
        GameObjects.Active(energyTimeText.gameObject);
        GameObjects.Active(energyChargingObject.gameObject);
        GameObjects.NotActive(energyFullObject.gameObject);

        currentEnergyRefreshesIn = player.Energy.RefreshesIn;
      }
    }

    private IDisposable RefreshEnergyTimerEachSecond()
    {
      // Ticks every second on Unity's main thread. For example, 3725 remaining seconds is
      // formatted as 01h:02m:05s. Hours come from TimeSpan.Hours, so whole days are not shown.
      return Observable
        .Interval(TimeSpan.FromSeconds(1))
        .ObserveOnMainThread()
        .Subscribe(r =>
        {
          currentEnergyRefreshesIn--;
        
          var c = Util.Messages.UnsafeInstance(null).Catalog;
          // The format string is looked up in the message catalog on every tick.
          var f = c.GetString("{0:D2}h:{1:D2}m:{2:D2}s");

          var t = TimeSpan.FromSeconds(currentEnergyRefreshesIn);
          var str = string.Format(f, t.Hours, t.Minutes, t.Seconds);

          try
          {
            // Unity Bug in Unity image.IsActive() :(
            // https://issuetracker.unity3d.com/issues/calling-gameobject-setactive-on-a-disabled-object-results-in-missingreferenceexception
            // MissingReferenceException: The object of type 'Slider' has been destroyed 
            // Slider goes <true> -> <false> -> <true> -> <true> ...
            energyTimeText.text = str;
          }
          catch (Exception)
          {
            Debug.LogError("energyTimeText is not null, but it's .IsActive throws null ref");
          }
        });
    }

    private void ReScheduleEnergyNotifications(int time)
    {
      // A time of zero or less schedules nothing and leaves any pending notification alone.
      if (time > 0)
      {
        var manager = UTNotifications.Manager.Instance;

        // The pending energy notification is cancelled before a new one is scheduled under the
        // same id.
        manager.CancelNotification(EnergyNotifyId);

        var c = Util.Messages.UnsafeInstance(null).Catalog;

        var energyNotifyTitle = c.GetString("Energy recharged!");
        var energyNotifyMessage =
          c.GetString("Quickly — check the map, that mythical chest might be just around the corner!");

        manager.ScheduleNotification(time,
                                     energyNotifyTitle,
                                     energyNotifyMessage,
                                     EnergyNotifyId,
                                     null,
                                     "mf_meldavel_notify_1",
                                     1);
      }
    }
	
    /// <summary>
    /// Lets chests and the tutorial chest react to the map moving. Player markers are not called
    /// here.
    /// </summary>
    public void UpdateMarkerPositionsOnDrag() 
    {
      foreach (var marker in markerObjects) {
        marker.Value.OnMapsPositionChanged();
      }
      if (tutorialMarker != null)
      {
        tutorialMarker.OnMapsPositionChanged();
      }
    }

    /// <summary>
    /// Carries a map object into the event streams. Callers in this class fill exactly one of the
    /// two slots, which IsMarker and IsPlayer tell apart.
    /// </summary>
    public class MarkerHolder
    {
      private readonly MapObject<MarkerEntity> markerObject;
      private readonly MapObject<PlayerMarkerEntity> playerObject;

      public MarkerHolder(MapObject<MarkerEntity> markerObject, MapObject<PlayerMarkerEntity> playerObject)
      {
        this.markerObject = markerObject;
        this.playerObject = playerObject;
      }

      public MapObject<MarkerEntity> MarkerObject { get { return markerObject; } }

      public MapObject<PlayerMarkerEntity> PlayerObject { get { return playerObject; } }

      public bool IsMarker
      {
        get { return !(null == markerObject); }
      }

      public bool IsPlayer
      {
        get { return !(null == playerObject); }
      }
    }
  }
}
