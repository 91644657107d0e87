/*
 * Viewer-mode participant-info controller that shows only two kinds of notice, network-monitor and
 * connection-status, through a ViewerParticipantInfoNotificationView. Every other request logs an
 * error and at once invokes its loaded callback and then its destroyed callback, so nothing is
 * shown but the caller is still released. A supported notice sets the view's text and icon, fades
 * the card in, and starts DelayDestroy. DelayDestroy waits the display duration and then fades the
 * card out, and the destroyed callback fires only when that fade-out completes.
 */
using FriendGraph;
using System;
using System.Collections;
using UnityEngine;

namespace VRMeeting.Notification
{
    public class ViewerParticipantInfoNotificationController : IParticipantInfoNotificationController
    {
        public override NotificationVisibleTargetMode TargetMode => NotificationVisibleTargetMode.Viewer;

        /// <summary>
        /// Must be assigned in the inspector. FadeIn, FadeOut and StopFading use it without a null
        /// check, while the two setup methods only skip the view updates when it is missing.
        /// </summary>
        [SerializeField]
        private ViewerParticipantInfoNotificationView notificationView = null;

        /// <summary>
        /// Not shown in viewer mode. The user and displayDuration are ignored, and both callbacks
        /// run synchronously, loaded first and then destroyed.
        /// </summary>
        public override void SetMeetingRoomNotificationInfo(VRMeeting.Users.User user, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[ViewerParticipantInfoNotificationController::SetMeetingRoomNotificationInfo] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }
        /// <summary>
        /// Follows the same pattern: no view state changes and no coroutine starts, and either
        /// callback may be null.
        /// </summary>
        public override void SetMeetingRoomFullNotification(float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[ViewerParticipantInfoNotificationController::SetMeetingRoomFullNotification] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }

        /// <summary>
        /// sKey, names and user are unused, and the request completes before this method returns.
        /// </summary>
        public override void SetPersonalOfficeNotification(string sKey, string[] names, VRMeeting.Users.User user, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[ViewerParticipantInfoNotificationController::SetPersonalOfficeNotification] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }

        public override void SetSafeZoneNotification(VRMeeting.Users.User user, string sKey, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[ViewerParticipantInfoNotificationController::SetSafeZoneNotification] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }

        /// <summary>
        /// Friend-graph notices are dropped here. The log line names the method, so a dropped
        /// request can be traced.
        /// </summary>
        public override void SetFriendGraphReceivedFriendRequestNotification(IUserRelationship userRelationship, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[ViewerParticipantInfoNotificationController::SetFriendGraphReceivedFriendRequestNotification] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }

        public override void SetFriendGraphFriendListChangedNotification(IUserRelationship userRelationship, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[ViewerParticipantInfoNotificationController::SetFriendGraphFriendListChangedNotification] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }

        public override void SetFriendGraphFriendNoteChangedNotification(string name, string iconUrl, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[ViewerParticipantInfoNotificationController::SetFriendGraphFriendNoteChangedNotification] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }

        /// <summary>
        /// Personal-office invitation notices are handled the same way. The relationship and
        /// duration are not read.
        /// </summary>
        public override void SetPersonalOfficeInvitationSentNotification(IUserRelationship userRelationship, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[ViewerParticipantInfoNotificationController::SetPersonalOfficeInvitationSentNotification] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }

        public override void SetPersonalOfficeInvitationSentResponseNotification(IUserRelationship userRelationship, string messageKey, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[ViewerParticipantInfoNotificationController::SetPersonalOfficeInvitationSentResponseNotification] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }

        public override void SetPersonalOfficeVisitFriendSpaceFullEventNotification(IUserRelationship userRelationship, string messageKey, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[ViewerParticipantInfoNotificationController::SetPersonalOfficeVisitFriendSpaceFullEventNotification] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }
        /// <summary>
        /// Chat-room notices are also dropped. The message text is neither shown nor logged.
        /// </summary>
        public override void SetSelectChatRoomMemeberFullNotification(string message, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[ViewerParticipantInfoNotificationController::SetSelectChatRoomMemeberFullNotification] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }

        /// <summary>
        /// Passes through to the view, whose fade replaces any fade already running.
        /// </summary>
        public override void FadeIn()
        {
            this.notificationView.FadeIn();
        }

        /// <summary>
        /// The callback runs once alpha reaches 0. It is lost if another fade or StopFading
        /// interrupts first.
        /// </summary>
        public override void FadeOut(Action callback)
        {
            this.notificationView.FadeOut(callback);
        }

        public override void StopFading()
        {
            this.notificationView.StopFading();
        }

        /// <summary>
        /// Makes the card transparent before any notification is set, so FadeIn rises from 0
        /// instead of from whatever alpha the CanvasGroup was saved with.
        /// </summary>
        protected virtual void Awake()
        {
            if (this.notificationView != null)
            {
                this.notificationView.SetAlpha(0);
            }
        }

        /// <summary>
        /// WaitForSeconds counts scaled game time. The FadeOut it then starts stops a fade-in that
        /// is still running, so with a duration shorter than the roughly 44-frame fade-in, the card
        /// fades out from a partial alpha.
        /// </summary>
        public override IEnumerator DelayDestroy(float time, Action onDestroyedCallback)
        {
            yield return new WaitForSeconds(time);
            this.FadeOut(onDestroyedCallback);
        }
        /// <summary>
        /// Passes an empty string as the first SetMessage argument, so inMsg is the only text
        /// supplied. The duration is not checked, so 0 starts the fade-out almost immediately.
        /// </summary>
        public void SetNetworkMonitorNotificationInfo(NetworkMonitorNotificationView.NotificationIcon inIcon, string inMsg, float inDuration, Action onDestroyedCallback = null)
        {
            if (null != this.notificationView)
            {
                this.notificationView.SetMessage("", inMsg);
                this.notificationView.ShowNetworkMonitorNotificationIcon(inIcon);
            }

            // Each call starts its own DelayDestroy. Timers from earlier calls are not cancelled
            // and still fire their FadeOut and callback.
            this.FadeIn();
            this.StartCoroutine(this.DelayDestroy(inDuration, onDestroyedCallback));
        }

        /// <summary>
        /// Same flow as the network-monitor variant. Only the icon enum and the view method that
        /// applies it differ.
        /// </summary>
        public void SetConnectionStatusNotificationInfo(ConnectionStatusNotificationView.NotificationIcon inIcon, string inMsg, float inDuration, Action onDestroyedCallback = null)
        {
            if (null != this.notificationView)
            {
                this.notificationView.SetMessage("", inMsg);
                this.notificationView.ShowConnectionNotificationIcon(inIcon);
            }

            this.FadeIn();
            this.StartCoroutine(this.DelayDestroy(inDuration, onDestroyedCallback));
        }

        /// <summary>
        /// Friend-request results are not displayed. Both callbacks still fire in order, so a
        /// caller that waits on either is released.
        /// </summary>
        public override void SetFriendRequestAcceptNotification(IUserRelationship userRelationship, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[ViewerParticipantInfoNotificationController::SetFriendRequestAcceptNotification] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }

        public override void SetFriendRequestRejectNotification(IUserRelationship userRelationship, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[ViewerParticipantInfoNotificationController::SetFriendRequestRejectNotification] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }

        public override void SetFriendRequestSentNotification(IUserRelationship userRelationship, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[ViewerParticipantInfoNotificationController::SetFriendRequestSentNotification] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }

        /// <summary>
        /// Chat invitations are dropped in the same way. The chat and messageKey are not read.
        /// </summary>
        public override void SetFriendGraphInvitationSentNotification(IChat chat, string messageKey, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[ViewerParticipantInfoNotificationController::SetFriendGraphInvitationSentNotification] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }

        /// <summary>
        /// Avatar notices are not shown here. inMsg and the user are discarded, and the optional
        /// onDestroyedCallback is skipped when null.
        /// </summary>
        public override void SetNotificationInfoWithAvatar(VRMeeting.Users.User user, string inMsg, float inDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback = null)
        {
            Debug.LogError("[ViewerParticipantInfoNotificationController::SetNotificationInfoWithAvatar] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }


    }
}
