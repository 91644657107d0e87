/*
 * Adds a set of status icons where exactly the one matching the enum is active. Entries 0 to Max−1
 * are visited, so the array needs three elements; passing Max hides all of them, and null entries
 * are skipped.
 */
using UnityEngine;

namespace VRMeeting.Notification
{
	public class VfbInvalidAccessNotificationView : ParticipantInfoNotificationView
	{
		public enum NotificationIcon : int
		{
			Success = 0,
			Notice,
			Error,
			Max
		};

		[SerializeField]
		GameObject[] notificationIcons;

		public void ShowNotificationIcon(NotificationIcon inIcon)
		{
			for (int i = 0; i < (int)NotificationIcon.Max; ++i)
			{
				if ((int)inIcon == i)
				{
					if (null != notificationIcons[i])
					{
						notificationIcons[i].SetActive(true);
					}
				}
				else
				{
					if (null != notificationIcons[i])
					{
						notificationIcons[i].SetActive(false);
					}
				}
			}
		}
	}
}
