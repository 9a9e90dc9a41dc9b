// Stand-in for the UTNotifications plugin: scheduled notifications are recorded, and a host raises received or clicked ones.
using System;
using System.Collections.Generic;

namespace UTNotifications
{
    public class ReceivedNotification
    {
        public readonly string title;
        public readonly string text;
        public readonly int id;
        public readonly IDictionary<string, string> userData;

        /// <summary>
        /// notificationProfile and badgeNumber are dropped, unlike the plugin's
        /// ReceivedNotification, which keeps them as fields.
        /// </summary>
        public ReceivedNotification(string title, string text, int id, IDictionary<string, string> userData, string notificationProfile, int badgeNumber)
        {
            this.title = title;
            this.text = text;
            this.id = id;
            this.userData = userData ?? new Dictionary<string, string>();
        }
    }

    public class Manager
    {
        public const string RegistrationId = "local-test-registration-id";

        public static Manager Instance { get; } = new Manager();

        public event Action<string, string> OnSendRegistrationId;
        public event Action<IList<ReceivedNotification>> OnNotificationsReceived;
        public event Action<ReceivedNotification> OnNotificationClicked;

        /// <summary>
        /// Pending notifications with the delay, in seconds, they were scheduled with.
        /// </summary>
        public readonly List<KeyValuePair<int, ReceivedNotification>> Scheduled = new List<KeyValuePair<int, ReceivedNotification>>();

        /// <summary>
        /// Registers at once: the handlers attached by then hear the local registration id.
        /// </summary>
        public bool Initialize(bool willHandleReceivedNotifications, int startId, bool incrementalId)
        {
            // The id is sent inside Initialize, where the plugin sends it once the push service
            // has registered.
            OnSendRegistrationId?.Invoke("local", RegistrationId);
            return true;
        }

        public void ScheduleNotification(int triggerInSeconds, string title, string text, int id, IDictionary<string, string> userData, string notificationProfile, int badgeNumber)
        {
            CancelNotification(id);
            Scheduled.Add(new KeyValuePair<int, ReceivedNotification>(triggerInSeconds,
                new ReceivedNotification(title, text, id, userData, notificationProfile, badgeNumber)));
        }

        public void CancelNotification(int id)
        {
            Scheduled.RemoveAll(n => n.Value.id == id);
        }

        /// <summary>
        /// Empty body: no badge is shown.
        /// </summary>
        public void SetBadge(int badgeNumber)
        {
        }

        public void RaiseNotificationsReceived(IList<ReceivedNotification> notifications)
        {
            OnNotificationsReceived?.Invoke(notifications);
        }

        public void RaiseNotificationClicked(ReceivedNotification notification)
        {
            OnNotificationClicked?.Invoke(notification);
        }
    }
}
