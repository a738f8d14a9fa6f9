using System;

using CoreFramework;

namespace FrameworkOverlay
{
	/// <summary>
	/// The device's local notifications: all are cancelled at startup, and a retention reminder is
	/// scheduled for a player who stays away.
	/// </summary>
	public class LocalNotificationService : Service
	{
		private const string k_notificationRetention = "AppRetention";
		private static readonly TimeSpan k_retentionDelay = TimeSpan.FromDays(3);

		public void CancelAll()
		{
			Backends.NotificationsStub.CancelAll();
		}

		public void ScheduleAppRetention()
		{
			Backends.NotificationsStub.Schedule(k_notificationRetention, k_retentionDelay);
		}
	}
}
