/*
 * Shows a connection-status notice with one of a fixed set of icons. It sets the text and icon
 * directly, fades in at once and fades out after inDuration, with no snapshot loading and no
 * completion callback.
 */
using UnityEngine;

namespace VRMeeting.Notification
{
	public class VfbInvalidAccessNotificationController : ParticipantInfoNotificationController
	{
		private VfbInvalidAccessNotificationView view;

		protected override void Awake()
		{
			base.Awake();
			view = GetComponent<VfbInvalidAccessNotificationView>();
			if (null != view)
			{
				view.SetAlpha(0);
			}
		}

		public void SetConnectionStatusNotificationInfo(VfbInvalidAccessNotificationView.NotificationIcon inIcon, string inMsg, float inDuration)
		{
			if (null != view)
			{
				view.SetMessage("", inMsg);
				view.ShowNotificationIcon(inIcon);
			}

			FadeIn();
			StartCoroutine(DelayDestroy(inDuration, null));
		}
	}
}
