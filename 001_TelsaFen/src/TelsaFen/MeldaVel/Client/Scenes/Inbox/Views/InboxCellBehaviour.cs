/*
 * Builds and fills one inbox row. It picks a prefab by message type, instantiates it and stores
 * the player and message on its InboxCellBehaviour. It then fills the text, avatars and button
 * captions that match that type. The public OnInner methods push the stored message into one of
 * four observables, which RootLayerBehaviour subscribes to for each row.
 */
using System;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Players;
using NGettext;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace TelsaFen.MeldaVel.Client.Scenes.Inbox.Views
{
    public class InboxCellBehaviour : MonoBehaviour
    {
        //-------------------------------------------------------------------
        // Constants
        //-------------------------------------------------------------------

        public const string PrefabPathFmt = "Ui/Prefabs/Inbox/{0}";
        /// <summary>
        /// Each name is put into PrefabPathFmt, so NotifyPrefab gives the Resources path
        /// "Ui/Prefabs/Inbox/InboxNotifyPrefab".
        /// </summary>
        public const string NotifyPrefab = "InboxNotifyPrefab";
        public const string PrivatePrefab = "InboxPrivateMessagePrefab";
        public const string BattlePrefab = "InboxPrivateBattlePrefab";

        //-------------------------------------------------------------------
        // Fields
        //-------------------------------------------------------------------

        [SerializeField] private AvatarController selfAvatar;
        [SerializeField] private AvatarController opponentAvatar;
        [SerializeField] private Text villainDisplayNameText;
        [SerializeField] private Text messageTimeText;
        [SerializeField] private Text titleText;
        [SerializeField] private Text subtitleText;
        [SerializeField] private Text contentText;
        [SerializeField] private Button applyButton;
        [SerializeField] private Button cancelButton;
        [SerializeField] private Button battleButton;
        [SerializeField] private Text battleButtonText;

        /// <summary>
        /// RenderBattle reads this for the self avatar, so ApplyContent sets it before rendering.
        /// </summary>
        private PlayerEntity currentPlayer;
        private PlayerMessageEntity currentEntity;

        //-------------------------------------------------------------------
        // Events
        //-------------------------------------------------------------------

        private readonly ISubject<PlayerMessageEntity> onClickReceiver = new Subject<PlayerMessageEntity>();
        private readonly ISubject<PlayerMessageEntity> onApplyReceiver = new Subject<PlayerMessageEntity>();
        private readonly ISubject<PlayerMessageEntity> onCancelReceiver = new Subject<PlayerMessageEntity>();
        private readonly ISubject<PlayerMessageEntity> onBattleReceiver = new Subject<PlayerMessageEntity>();

        //-------------------------------------------------------------------
        // Initialize Methods
        //-------------------------------------------------------------------

        public static GameObject NewInstance(PlayerEntity player, PlayerMessageEntity entity)
        {
            string pathPrefix;
            // Any type other than notify or private, battle included, falls through to the battle
            // prefab.
            if (entity.MessageType == PlayerMessageType.NotifyType)
            {
                pathPrefix = string.Format(PrefabPathFmt, NotifyPrefab);
            }
            else if (entity.MessageType == PlayerMessageType.PrivateType)
            {
                pathPrefix = string.Format(PrefabPathFmt, PrivatePrefab);
            }
            else
            {
                pathPrefix = string.Format(PrefabPathFmt, BattlePrefab);
            }

            // The result is null when the resource is missing or is not a GameObject, and the
            // method then returns null.
            var prefab = Resources.Load(pathPrefix) as GameObject;
            if (null != prefab)
            {
                // Created at the origin; the caller reparents the row and resets its local scale
                // and depth.
                var layout = Instantiate(prefab, Vector3.zero, Quaternion.identity);
                if (null != layout)
                {
                    ApplyContent(layout, player, entity);
                    return layout;
                }
            }
            return null;
        }

        public static void ApplyContent(GameObject layout, PlayerEntity player, PlayerMessageEntity entity)
        {
            // Without this component the layout stays as instantiated, with nothing stored or
            // rendered.
            var behaviour = layout.GetComponent<InboxCellBehaviour>();
            if (null != behaviour)
            {
                // Both fields are set before rendering because RenderBattle reads currentPlayer
                // and the click handlers emit currentEntity.
                behaviour.currentPlayer = player;
                behaviour.currentEntity = entity;
                // The same three-way split as NewInstance, so each prefab gets the render method
                // that uses the serialized fields it provides.
                if (entity.MessageType == PlayerMessageType.NotifyType)
                {
                    behaviour.RenderNotify(entity);
                }
                else if (entity.MessageType == PlayerMessageType.PrivateType)
                {
                    behaviour.RenderPrivate(entity);
                }
                else
                {
                    behaviour.RenderBattle(entity);
                }
            }
        }

        //-------------------------------------------------------------------
        // Render Methods
        //-------------------------------------------------------------------

        private void RenderNotify(PlayerMessageEntity entity)
        {
            var catalog = Messages.UnsafeInstance().Catalog;

            // A null or empty title falls back to the localized "Notification".
            var theTitle = string.IsNullOrEmpty(entity.Title) ? catalog.GetString("Notification") : entity.Title;
            titleText.text = theTitle;
            subtitleText.text = catalog.GetString("TelsaFen");
            contentText.text = entity.Message;
        }

        private void RenderPrivate(PlayerMessageEntity entity)
        {
            var catalog = Messages.UnsafeInstance().Catalog;

            var simpleVillainName = string.IsNullOrEmpty(entity.SenderDisplayName)
                ? catalog.GetString("Unknown")
                : entity.SenderDisplayName;

            // The sender's id selects the opponent avatar.
            opponentAvatar.Load(entity.SenderPlayerId, 0, true);
            villainDisplayNameText.text = simpleVillainName;
            contentText.text = entity.Message;
            // At is read as Unix time and shown in local time.
            messageTimeText.text = RichTime.FromUnixTime(entity.At).ToLocalTime().ToSimpleString();
            // Only private rows set the battle button caption; RenderBattle does not touch
            // battleButton.
            battleButtonText.text = catalog.GetString("Battle");

            GameObjects.SetText(
                applyButton,
                catalog.GetString("Reply")
            );
            GameObjects.SetText(
                cancelButton,
                catalog.GetString("Delete")
            );
        }

        private void RenderBattle(PlayerMessageEntity entity)
        {
            var catalog = Messages.UnsafeInstance().Catalog;

            // An unnamed battle sender is shown as "Guest", while an unnamed private sender is
            // shown as "Unknown".
            var simpleVillainName = string.IsNullOrEmpty(entity.SenderDisplayName)
                ? catalog.GetString("Guest")
                : entity.SenderDisplayName;

            // Needs currentPlayer, which ApplyContent assigns just before calling this method.
            selfAvatar.Load(currentPlayer.PlayerId, 0, false);
            opponentAvatar.Load(entity.SenderPlayerId, 0, true);
            villainDisplayNameText.text = simpleVillainName;
            // Battle rows show a fixed localized line instead of entity.Message.
            contentText.text = catalog.GetString("Let's Battle!");
            messageTimeText.text = RichTime.FromUnixTime(entity.At).ToLocalTime().ToSimpleString();

            GameObjects.SetText(
                applyButton,
                catalog.GetString("Apply")
            );
            GameObjects.SetText(
                cancelButton,
                catalog.GetString("Reject")
            );
        }

        //-------------------------------------------------------------------
        // Events
        //-------------------------------------------------------------------

        public void OnInnerClick()
        {
            // Emits whatever ApplyContent stored, which is null if it never ran on this instance.
            onClickReceiver.OnNext(currentEntity);
        }

        public void OnInnerApplyClick()
        {
            onApplyReceiver.OnNext(currentEntity);
        }

        public void OnInnerCancelClick()
        {
            onCancelReceiver.OnNext(currentEntity);
        }

        public void OnInnerBattleClick()
        {
            onBattleReceiver.OnNext(currentEntity);
        }

        //-------------------------------------------------------------------
        // Public Properties
        //-------------------------------------------------------------------

        public IObservable<PlayerMessageEntity> ClickReceiver
        {
            get { return onClickReceiver; }
        }

        public IObservable<PlayerMessageEntity> ApplyReceiver
        {
            get { return onApplyReceiver; }
        }

        public IObservable<PlayerMessageEntity> CancelReceiver
        {
            get { return onCancelReceiver; }
        }

        public IObservable<PlayerMessageEntity> BattleReceiver
        {
            get { return onBattleReceiver; }
        }
    }
}
