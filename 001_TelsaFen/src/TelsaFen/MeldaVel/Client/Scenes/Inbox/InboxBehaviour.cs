/*
 * Runs the inbox scene. It requests the player and the inbox together and renders both in the root
 * layer, then reacts to events from the root and message layers and to incoming notifications.
 * Viewing or replying opens the message layer. Accepting a battle deletes the message, stores
 * queue arguments in ArgsBehaviour and loads the loading scene.
 */
using System;
using UnityEngine;

using NGettext;

using UniRx;

using UTNotifications;

using TelsaFen.MeldaVel.Protocol;
using TelsaFen.MeldaVel.Protocol.Players;
using TelsaFen.MeldaVel.Protocol.Queue;

using TelsaFen.MeldaVel.Client.Net.Http;
using TelsaFen.MeldaVel.Client.Scenes;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Client.Models;
using TelsaFen.MeldaVel.Client.Settings;


namespace TelsaFen.MeldaVel.Client.Scenes.Inbox {

  public class InboxBehaviour : BaseBehaviour {

    [SerializeField]
    private RootLayerBehaviour rootLayer;

    [SerializeField]
    private MessageLayerBehaviour messageLayer;

    private GameObject currentAlertLayer;

    private void Awake() {
      // Sets Storage, which OnRootLayerApplyBattle reads for the last selected creature.
      Initialize();
      Manager.Instance.Initialize(true, 0, false);
    }

    private void OnEnable() {
      // Paired with the removal in OnDisable, so re-enabling the behaviour never adds the handler
      // twice.
      Manager.Instance.OnNotificationsReceived += OnNotificationReceived;
      Refresh(true);
    }

    private void Start() {
      rootLayer.RetryReceiver.Subscribe(OnRootLayerRetryClick);
      rootLayer.BackReceiver.Subscribe(OnRootLayerBackClick);
      rootLayer.ApplyBattleReceiver.Subscribe(OnRootLayerApplyBattle);
      rootLayer.ViewMessageReceiver.Subscribe(OnRootLayerViewMessage);
      rootLayer.EditMessageReceiver.Subscribe(OnRootLayerEditMessage);

      messageLayer.ApplyReceiver.Subscribe(OnMessageLayerApplyClick);
      messageLayer.CancelReceiver.Subscribe(OnMessageLayerCancelClick);
    }

    private void OnDisable() {
      Manager.Instance.OnNotificationsReceived -= OnNotificationReceived;
    }

    public void Refresh(bool isRenderProgress) {
      if (null != currentAlertLayer) {
        Destroy(currentAlertLayer.gameObject);
        currentAlertLayer = null;
      }

      if (isRenderProgress) {
        rootLayer.RenderProgress();
      }

      var obsPlayer = Execute<PlayerEntity>(new GetSelfRequest());
      var obsInbox = Execute<PlayerInboxEntity>(new GetSelfInboxRequest());

      // Zip waits for both replies and renders once with the pair. An error from either request
      // goes to HandleException instead.
      obsPlayer.Zip(obsInbox, (p, i) => new { p, i}).Subscribe(r => {
        rootLayer.Render(r.p, r.i);
      }, ex => rootLayer.HandleException(ex));
    }

    private void OnRootLayerRetryClick(Unit unit) {
      Refresh(true);
    }

    private void OnRootLayerBackClick(Unit unit) {
      HudStateController.LoadScene(typeof(Main.MainBehaviour));
    }

    private void OnRootLayerViewMessage(PlayerMessageEntity entity) {
      messageLayer.gameObject.Active();
      messageLayer.RenderView(entity);
    }

    private void OnRootLayerEditMessage(PlayerMessageEntity entity) {
      messageLayer.gameObject.Active();
      messageLayer.RenderReply(entity);
    }

    private void OnMessageLayerApplyClick(MessageLayerBehaviour
        behaviour) {
      var currMessage = behaviour.CurrentMessage;
      // Only a private message with non-empty input sends a reply to its sender. Any other apply
      // just closes the layer, such as Ok in view mode, where the input was cleared.
      if (currMessage.MessageType == PlayerMessageType.PrivateType &&
          behaviour.ContentNotEmpty) {

        var newMessage = new PlayerMessageEntity {
            MessageType = PlayerMessageType.PrivateType,
            Message = behaviour.ContentText
        };

        var request = new PutInboxPrivateRequest(
            currMessage.SenderPlayerId, newMessage);
        Execute<PlayerMessageEntity>(request).FireAndForget();
        messageLayer.gameObject.NotActive();
      } else {
        messageLayer.gameObject.NotActive();
      }
    }

    private void OnMessageLayerCancelClick(MessageLayerBehaviour
        behaviour) {
      messageLayer.gameObject.NotActive();
    }

    private void OnNotificationReceived(
        System.Collections.Generic.IList<ReceivedNotification> notifications) {

      // Unity's null check skips all handling once the root layer has been destroyed.
      if (null != rootLayer) {
        // Plays one sound per notification: the battle sound when the type key matches the battle
        // message type, otherwise the default sound.
        foreach (var note in notifications) {
          var data = note.userData;
          if (data.ContainsKey(Models.Notifies.TypeKey)) {
            var type = data[Models.Notifies.TypeKey];
            if (type == Models.Notifies.FetchMessageType(
                  PlayerMessageType.BattleType)) {
              AudioPlayer.Instance.PlayPreloaded("BattleNotifySoundPrefab");
            } else {
              AudioPlayer.Instance.PlayPreloaded("NotifySoundPrefab");
            }
          } else {
            AudioPlayer.Instance.PlayPreloaded("NotifySoundPrefab");
          }
        }

        // Refreshes once for the whole batch, without calling RenderProgress.
        Refresh(false);
      }
    }

    private void OnRootLayerApplyBattle(PlayerMessageEntity messageEntity) {
      rootLayer.RenderProgress();

      var deleteRequest = new DeleteInboxMessageRequest(
          messageEntity.MessageUuid);
      // The scene change waits for the delete to succeed. If the delete fails, the inbox reloads
      // with the progress view.
      deleteRequest.Execute<PlayerInboxEntity>().Subscribe(r => {
        var sendQueueEntity = new EnqueueEntity {
            CreatureId = Storage.LastSelectedCreatureId,
            Type = QueueType.PrivateBattle,
            VillainPlayerId = messageEntity.SenderPlayerId
        };

        // Assigning whole dictionaries replaces any arguments stored earlier. The same key name is
        // used in both the bool and the object dictionaries; the object entry holds the queue
        // entity.
        Args.BoolArgs = new System.Collections.Generic.Dictionary<string, bool> {
          { "__mf_queue_mode_key", true },
          { "__mf_private_queue_key", true}
        };
        Args.ObjectArgs = new System.Collections.Generic.Dictionary<string, object> {
          { "__mf_queue_mode_key", sendQueueEntity },
        };

        HudStateController.LoadScene(typeof(Loading.LoadingBehaviour));
      }, ex => {
        Refresh(true);
      });
    }
  } // class InboxBehaviour
}
