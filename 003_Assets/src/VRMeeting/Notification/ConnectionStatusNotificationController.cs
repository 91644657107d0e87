/*
 * Drives a connection-status notification. Awake hides the attached view.
 * SetConnectionStatusNotificationInfo sets the message and icon, fades in and passes the duration
 * and callback to the inherited DelayDestroy. SetFixedWidth forwards to the view.
 */
using System;
using UnityEngine;

namespace VRMeeting.Notification
{
    public class ConnectionStatusNotificationController : ParticipantInfoNotificationController
    {
        private ConnectionStatusNotificationView view;

        protected override void Awake()
        {
            base.Awake();
            // A missing component leaves this null. Later calls then skip only the view updates.
            view = GetComponent<ConnectionStatusNotificationView>();
            if (null != view)
            {
                view.SetAlpha(0f);
            }

        }
        public void SetConnectionStatusNotificationInfo(ConnectionStatusNotificationView.NotificationIcon inIcon, string inMsg, float inDuration,
            Action onDestroyedCallback = null)
        {
            if (null != view)
            {
                // The name part is left empty, so inMsg alone is shown.
                view.SetMessage("", inMsg);
                view.ShowNotificationIcon(inIcon);
            }

            // These run whether or not a view was found.
            FadeIn();
            StartCoroutine(DelayDestroy(inDuration, onDestroyedCallback));
        }
        public void SetFixedWidth(float width)
        {
            if (null != view)
            {
                view.SetFixedWidth(width);
            }
        }
    }
}
