using System;
using Helpshift;

namespace Services
{
	/// <summary>
	/// The support desk: the count of unread answers for the badges, and the in-app notifications
	/// held back while a fight or a purchase runs.
	/// </summary>
	public class HelpShift : Service
	{
		private HelpshiftAndroid _helpshift;
		private int _notificationsCount;

		/// <summary>
		/// Raised with the new count when the number of unread answers changes.
		/// </summary>
		public event Action<int> onNotificationsChangeCount;

		public int NotificationsCount
		{
			get { return _notificationsCount; }
		}

		public override void StartUp()
		{
			base.StartUp();
			_helpshift = new HelpshiftAndroid();
			_helpshift.install();
			_notificationsCount = _helpshift.getNotificationCount(false);
		}

		public override void Update()
		{
			int count = _helpshift.getNotificationCount(false);
			if (count != _notificationsCount)
			{
				_notificationsCount = count;
				if (onNotificationsChangeCount != null)
				{
					onNotificationsChangeCount(count);
				}
			}
		}

		public void PauseDisplayNotifications()
		{
			_helpshift.pauseDisplayOfInAppNotification(true);
		}

		public void ResumeDisplayNotifications()
		{
			_helpshift.pauseDisplayOfInAppNotification(false);
		}

		public void LeaveBreadCrumb(string breadCrumb)
		{
			_helpshift.leaveBreadCrumb(breadCrumb);
		}
	}
}
