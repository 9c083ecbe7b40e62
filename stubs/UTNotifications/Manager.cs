// Stand-in for UTNotifications (UTNotifications.Manager): local notifications and the badge kept in memory and logged; the host delivers received/clicked ones.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UTNotifications
{
	public class Manager
	{
		static Manager _instance;

		public static Manager Instance
		{
			get
			{
				if (_instance == null)
					_instance = new Manager();
				return _instance;
			}
		}

		public event Action<IList<ReceivedNotification>> OnNotificationsReceived;
		public event Action<ReceivedNotification> OnNotificationClicked;
		public event Action<string, string> OnSendRegistrationId;

		readonly List<ScheduledNotification> _scheduled = new List<ScheduledNotification>();

		/// <summary>Notifications scheduled and not cancelled (for the host and tests to read).</summary>
		public IList<ScheduledNotification> ScheduledNotifications
		{
			get { return _scheduled.AsReadOnly(); }
		}

		public bool Initialized { get; private set; }

		public int Badge { get; private set; }

		/// <summary>Push registration: this machine registers with the "local" provider under a stable id.</summary>
		public bool Initialize(bool willHandleReceivedNotifications)
		{
			// Always reports success and ignores willHandleReceivedNotifications, unlike the
			// plugin, which registers with the platform's notification services and can return
			// false.
			Initialized = true;
			string registrationId = "local-" + Environment.MachineName.ToLowerInvariant();
			Debug.Log("UTNotifications: initialised, registration id " + registrationId);
			if (OnSendRegistrationId != null)
				OnSendRegistrationId("local", registrationId);
			return true;
		}

		public void ScheduleNotification(int triggerInSeconds, string title, string text, int id, IDictionary<string, string> userData = null, string notificationProfile = "")
		{
			// Only recorded and logged: nothing is shown when triggerInSeconds passes, unlike the
			// plugin, which then shows a system notification; received ones come only through
			// DeliverReceived.
			_scheduled.RemoveAll(n => n.id == id);
			_scheduled.Add(new ScheduledNotification(id, triggerInSeconds, title, text, userData, notificationProfile));
			Debug.Log("UTNotifications: scheduled #" + id + " in " + triggerInSeconds + " s \"" + title + "\" \"" + text + "\" (" + notificationProfile + ")");
		}

		public void CancelNotification(int id)
		{
			int removed = _scheduled.RemoveAll(n => n.id == id);
			Debug.Log("UTNotifications: cancelled #" + id + (removed == 0 ? " (none scheduled)" : ""));
		}

		public void HideAllNotifications()
		{
			// Only logs; the plugin removes shown notifications from the system tray.
			Debug.Log("UTNotifications: hide all shown notifications");
		}

		public void SetBadge(int badge)
		{
			Badge = badge;
			Debug.Log("UTNotifications: badge " + badge);
		}

		/// <summary>Host side: notifications arrive while the game runs.</summary>
		public void DeliverReceived(IList<ReceivedNotification> notifications)
		{
			Debug.Log("UTNotifications: received " + notifications.Count);
			if (OnNotificationsReceived != null)
				OnNotificationsReceived(notifications);
		}

		/// <summary>Host side: the user taps a notification.</summary>
		public void DeliverClicked(ReceivedNotification notification)
		{
			Debug.Log("UTNotifications: clicked \"" + notification.text + "\"");
			if (OnNotificationClicked != null)
				OnNotificationClicked(notification);
		}
	}

	public class ScheduledNotification
	{
		public readonly int id;
		public readonly int triggerInSeconds;
		public readonly string title;
		public readonly string text;
		public readonly IDictionary<string, string> userData;
		public readonly string notificationProfile;

		public ScheduledNotification(int id, int triggerInSeconds, string title, string text, IDictionary<string, string> userData, string notificationProfile)
		{
			this.id = id;
			this.triggerInSeconds = triggerInSeconds;
			this.title = title;
			this.text = text;
			this.userData = userData;
			this.notificationProfile = notificationProfile;
		}
	}

	public class ReceivedNotification
	{
		public readonly string title;
		public readonly string text;
		public readonly int id;
		public readonly IDictionary<string, string> userData;
		public readonly string notificationProfile;

		public ReceivedNotification(string text, IDictionary<string, string> userData = null, string title = "", int id = 0, string notificationProfile = "")
		{
			this.title = title;
			this.text = text;
			this.id = id;
			this.userData = userData;
			this.notificationProfile = notificationProfile;
		}
	}
}
