/*
 * Drives a network-monitor notification. Awake makes the view transparent.
 * SetNetworkMonitorNotificationInfo writes the message and icon, then fades in and hands the
 * duration and callback to the inherited DelayDestroy. SetFixedWidth passes a width through to the
 * view.
 */
using System;
using UnityEngine;

namespace VRMeeting.Notification
{
    public class NetworkMonitorNotificationController : ParticipantInfoNotificationController
    {
        private NetworkMonitorNotificationView view;

        protected override void Awake()
        {
            base.Awake();
            // A missing view component leaves this null. The methods below then skip only their
            // visual steps.
            view = GetComponent<NetworkMonitorNotificationView>();
            if (null != view)
            {
                view.SetAlpha(0f);
            }
        }
        public void SetNetworkMonitorNotificationInfo(NetworkMonitorNotificationView.NotificationIcon inIcon, string inMsg, float inDuration, 
            Action onDestroyedCallback = null)
        {
            if (null != view)
            {
                // The empty first argument leaves the name part blank.
                view.SetMessage("", inMsg);
                view.ShowNotificationIcon(inIcon);
            }

            // These run even when no view was found.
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
