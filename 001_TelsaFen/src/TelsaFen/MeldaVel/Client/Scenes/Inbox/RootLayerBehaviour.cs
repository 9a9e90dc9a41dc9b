/*
 * Drives a Unity inbox screen by switching between a progress layer, a list of message cells, an
 * empty-list notice and an error alert, and by turning cell clicks into observables for whoever
 * owns the screen. Render sorts the inbox newest first and builds one row per message through
 * InboxCellBehaviour.NewInstance. It then subscribes to the four receivers of each row's
 * InboxCellBehaviour. A Cancel on a private or battle row shows progress, sends a delete request
 * and re-renders with the inbox the request returns. Errors open an alert whose Retry and Cancel
 * feed RetryReceiver and BackReceiver, and OnDisable disposes every collected subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using TelsaFen.MeldaVel.Client.Net.Http;
using TelsaFen.MeldaVel.Client.Scenes.Inbox.Views;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Players;
using NGettext;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace TelsaFen.MeldaVel.Client.Scenes.Inbox
{
    public class RootLayerBehaviour : MonoBehaviour
    {
        //-------------------------------------------------------------------
        // Fields
        //-------------------------------------------------------------------

        [SerializeField] private GameObject infProgressLayer;
        [SerializeField] private GameObject contentsLayout;
        [SerializeField] private Text titleText;
        [SerializeField] private Text noticeText;
        [SerializeField] private GameObject scrollViewContent;

        /// <summary>
        /// Holds the alert last created by RenderError, which the alert's Retry and Cancel handlers
        /// destroy before raising their events.
        /// </summary>
        private GameObject currentAlertLayer;
        /// <summary>
        /// Kept so that a re-render after a delete request passes the same player to the new rows.
        /// </summary>
        private PlayerEntity currentPlayer;

        //-------------------------------------------------------------------
        // Events
        //-------------------------------------------------------------------

        private readonly ISubject<Unit> onRetrySubject = new Subject<Unit>();
        private readonly ISubject<Unit> onBackSubject = new Subject<Unit>();
        private readonly ISubject<PlayerMessageEntity> onApplyBattleSubject = new Subject<PlayerMessageEntity>();
        private readonly ISubject<PlayerMessageEntity> onViewMessageSubject = new Subject<PlayerMessageEntity>();
        private readonly ISubject<PlayerMessageEntity> onEditMessageSubject = new Subject<PlayerMessageEntity>();

        //-------------------------------------------------------------------
        // Subscriptions
        //-------------------------------------------------------------------

        private readonly List<IDisposable> subscriptions = new List<IDisposable>();

        //-------------------------------------------------------------------
        // Unity
        //-------------------------------------------------------------------

        [UsedImplicitly]
        private void Start()
        {
            // The static labels are localized once, when the component starts, through the gettext
            // catalog.
            var catalog = Messages.UnsafeInstance().Catalog;
            titleText.text = catalog.GetString("Inbox");
            noticeText.text = catalog.GetString("You Have No Messages");
        }

        //-------------------------------------------------------------------
        // Public Methods
        //-------------------------------------------------------------------

        public void Render(PlayerEntity player, PlayerInboxEntity inbox)
        {
            // Stored before any row is built because the Cancel handler later re-renders with this
            // player.
            currentPlayer = player;
            
            GameObjects.NotActive(
                infProgressLayer
            );
            GameObjects.Active(
                contentsLayout
            );
            
            // A null inbox and an empty message list both take the else branch and show the
            // notice.
            if (null != inbox && !inbox.Inbox.IsNullOrEmpty())
            {
                // Removes the rows of any earlier render so that a re-render does not duplicate
                // messages.
                scrollViewContent.transform.ClearUnsafe();

                // Sorts descending by At, which the row code reads as Unix time, so messages with
                // At 100 and 300 are built as 300 first, then 100.
                var sortedInbox = inbox.Inbox.OrderByDescending(i => i.At).ToList();
                foreach (var entity in sortedInbox)
                {
                    var cell = InboxCellBehaviour.NewInstance(currentPlayer, entity);
                    // The parent is set with world position kept, so the next lines reset the
                    // scale to 1 and the local z to 0 while keeping local x and y.
                    cell.transform.SetParent(scrollViewContent.transform, true);
                    cell.transform.localScale = Vector3.one;
                    var x = cell.transform.localPosition.x;
                    var y = cell.transform.localPosition.y;
                    cell.transform.localPosition = new Vector3(x, y, 0);

                    // Subscriptions are made only when the row's prefab carries
                    // InboxCellBehaviour.
                    var behaviour = cell.GetComponent<InboxCellBehaviour>();
                    if (null != behaviour)
                    {
                        subscriptions.Add(
                            behaviour.ClickReceiver.Subscribe(OnInboxCellClick)
                        );
                        subscriptions.Add(
                            behaviour.ApplyReceiver.Subscribe(OnInboxCellApplyClick)
                        );
                        subscriptions.Add(
                            behaviour.CancelReceiver.Subscribe(OnInboxCellCancelClick)
                        );
                        subscriptions.Add(
                            behaviour.BattleReceiver.Subscribe(OnInboxCellBattleClick)
                        );
                    }
                }
                
                GameObjects.Active(
                    scrollViewContent
                );
                GameObjects.NotActive(
                    noticeText.gameObject
                );
            }
            else
            {
                // Stale rows are cleared here too, for example after the last message is deleted
                // and the server returns an empty inbox.
                scrollViewContent.transform.ClearUnsafe();
                
                GameObjects.NotActive(
                    scrollViewContent
                );
                GameObjects.Active(
                    noticeText.gameObject
                );
            }
        }

        /// <summary>
        /// Shows the spinner in place of the contents; the Cancel handler calls this before its
        /// delete request.
        /// </summary>
        public void RenderProgress()
        {
            GameObjects.Active(
                infProgressLayer
            );
            GameObjects.NotActive(
                contentsLayout
            );
        }

        /// <summary>
        /// Turns an exception into alert text with HttpException.DefaultMessage and shows it
        /// through RenderError; it is the error handler of the delete request.
        /// </summary>
        public void HandleException(Exception ex)
        {
            var catalog = Messages.UnsafeInstance().Catalog;
            RenderError(
                HttpException.DefaultMessage(ex, catalog)
            );
        }

        /// <summary>
        /// Hides both the spinner and the list, so only the alert is visible. The alert's Retry and
        /// Cancel close it and raise RetryReceiver and BackReceiver; reloading is left to the
        /// subscriber.
        /// </summary>
        public void RenderError(string message)
        {
            GameObjects.NotActive(
                infProgressLayer,
                contentsLayout
            );

            var catalog = Messages.UnsafeInstance().Catalog;
            // Maps each localized button caption to the handler that the alert runs when that
            // button is pressed.
            var actions = new Dictionary<string, Action>
            {
                {catalog.GetString("Retry"), OnAlertRetryClick},
                {catalog.GetString("Cancel"), OnInnerBackClick}
            };

            currentAlertLayer = AlertLayerBehaviour.NewInstance("ErrorSoundPrefab");
            AlertLayerBehaviour.ApplyText(currentAlertLayer, message);
            AlertLayerBehaviour.ApplyActions(currentAlertLayer, actions);
        }

        //-------------------------------------------------------------------
        // Events
        //-------------------------------------------------------------------

        public void OnAlertRetryClick()
        {
            // The alert is removed before subscribers are told, so a retry that fails again opens
            // a fresh alert rather than stacking behind this one.
            Destroy(currentAlertLayer);
            onRetrySubject.OnNext(Unit.Default);
        }

        public void OnInnerBackClick()
        {
            Destroy(currentAlertLayer);
            onBackSubject.OnNext(Unit.Default);
        }


        //-------------------------------------------------------------------
        // Public Properties
        //-------------------------------------------------------------------

        public IObservable<Unit> RetryReceiver
        {
            get { return onRetrySubject; }
        }

        public IObservable<Unit> BackReceiver
        {
            get { return onBackSubject; }
        }

        public IObservable<PlayerMessageEntity> ApplyBattleReceiver
        {
            get { return onApplyBattleSubject; }
        }

        public IObservable<PlayerMessageEntity> ViewMessageReceiver
        {
            get { return onViewMessageSubject; }
        }

        public IObservable<PlayerMessageEntity> EditMessageReceiver
        {
            get { return onEditMessageSubject; }
        }

        //-------------------------------------------------------------------
        // Inbox Cell Events
        //-------------------------------------------------------------------

        private void OnInboxCellClick(PlayerMessageEntity entity)
        {
            onViewMessageSubject.OnNext(entity);
        }

        private void OnInboxCellApplyClick(PlayerMessageEntity entity)
        {
            // Apply on a private message asks the owner to edit a reply, and on a battle message
            // to accept the battle; notify messages raise nothing.
            if (entity.MessageType == PlayerMessageType.PrivateType)
            {
                onEditMessageSubject.OnNext(entity);
            }
            else if (entity.MessageType == PlayerMessageType.BattleType)
            {
                onApplyBattleSubject.OnNext(entity);
            }
        }

        private void OnInboxCellCancelClick(PlayerMessageEntity entity)
        {
            // Cancel on notify messages does nothing; for the other two types the message is
            // deleted by MessageUuid and the returned inbox is rendered, or HandleException shows
            // the error.
            if (entity.MessageType == PlayerMessageType.PrivateType ||
                entity.MessageType == PlayerMessageType.BattleType)
            {
                RenderProgress();

                var req = new DeleteInboxMessageRequest(entity.MessageUuid);
                subscriptions.Add(
                    Executor.Execute(req, true).Subscribe(r => { Render(currentPlayer, r); }, HandleException)
                );
            }
        }

        private void OnInboxCellBattleClick(PlayerMessageEntity entity)
        {
            onApplyBattleSubject.OnNext(entity);
        }

        //-------------------------------------------------------------------
        // Unity
        //-------------------------------------------------------------------

        [UsedImplicitly]
        private void OnDisable()
        {
            // Each subscription is disposed and the list emptied, so rows stop reaching this
            // component until the next Render subscribes again.
            foreach (var subscription in subscriptions)
            {
                subscription?.Dispose();
            }
            subscriptions.Clear();
        }
    }
}
