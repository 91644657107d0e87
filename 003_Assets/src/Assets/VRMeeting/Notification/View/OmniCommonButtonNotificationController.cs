using FriendGraph;
using System;
using System.Collections;
using UnityEngine;
using VRMeeting.Users;

namespace VRMeeting.Notification
{
    // A toast with a message, a confirm button and a close button, in the headset.
    public class OmniCommonButtonNotificationController : IParticipantInfoNotificationController
    {
        [SerializeField]
        private ViewerVfbSessionButtonNotificationView notificationView = null;
        private Action<object> confirmButtonCallback;
        private Action destroyedCallback;

        private object data;

        public override NotificationVisibleTargetMode TargetMode => NotificationVisibleTargetMode.VR;

        protected virtual void Awake()
        {
            if (this.notificationView != null)
            {
                this.notificationView.SetAlpha(0);
            }
        }

        public void SetNotificationInfo(string inMsg, float inDuration, string confirmButtonText, object data, Action<object> confirmButtonCallback, Action onDestroyedCallback = null, bool showCloseButton = true)
        {
            if (null != this.notificationView)
            {
                this.notificationView.SetMessage(inMsg);
                this.notificationView.SetConfirmButtonText(confirmButtonText);
                this.notificationView.SetCloseButtonVisible(showCloseButton);
            }
            this.data = data;
            this.confirmButtonCallback = confirmButtonCallback;
            this.destroyedCallback = onDestroyedCallback;

            this.FadeIn();
            if (inDuration > 0)
            {
                this.StartCoroutine(this.DelayDestroy(inDuration, onDestroyedCallback));
            }
        }

        public void OnConfirmButtonClick()
        {
            StopFading();
            this.confirmButtonCallback?.Invoke(data);
        }

        public void OnCloseButtonClick()
        {
            StopFading();
            this.destroyedCallback?.Invoke();
        }

        public override void FadeIn()
        {
            this.notificationView.FadeIn();
        }

        public override void FadeOut(Action callback)
        {
            this.notificationView.FadeOut(callback);
        }

        public override void StopFading()
        {
            this.notificationView.StopFading();
        }

        public override IEnumerator DelayDestroy(float time, Action onDestroyedCallback)
        {
            yield return new WaitForSeconds(time);
            this.FadeOut(onDestroyedCallback);
        }

        public override void SetNotificationInfoWithAvatar(User user, string inMsg, float inDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback = null)
        {
            Debug.LogError("[OmniCommonButtonNotificationController::SetNotificationInfoWithAvatar] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }

        public override void SetMeetingRoomNotificationInfo(User user, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[OmniCommonButtonNotificationController::SetMeetingRoomNotificationInfo] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }

        public override void SetMeetingRoomFullNotification(float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[OmniCommonButtonNotificationController::SetMeetingRoomFullNotification] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }

        public override void SetPersonalOfficeNotification(string sKey, string[] names, User user, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[OmniCommonButtonNotificationController::SetPersonalOfficeNotification] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }

        public override void SetSafeZoneNotification(User user, string sKey, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[OmniCommonButtonNotificationController::SetSafeZoneNotification] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }

        public override void SetFriendGraphReceivedFriendRequestNotification(IUserRelationship userRelationship, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[OmniCommonButtonNotificationController::SetFriendGraphReceivedFriendRequestNotification] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }

        public override void SetFriendGraphFriendListChangedNotification(IUserRelationship userRelationship, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[OmniCommonButtonNotificationController::SetFriendGraphFriendListChangedNotification] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }

        public override void SetFriendGraphFriendNoteChangedNotification(string name, string iconUrl, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[OmniCommonButtonNotificationController::SetFriendGraphFriendNoteChangedNotification] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }

        public override void SetFriendGraphInvitationSentNotification(IChat chat, string messageKey, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[OmniCommonButtonNotificationController::SetFriendGraphInvitationSentNotification] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }

        public override void SetPersonalOfficeInvitationSentNotification(IUserRelationship userRelationship, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[OmniCommonButtonNotificationController::SetPersonalOfficeInvitationSentNotification] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }

        public override void SetPersonalOfficeInvitationSentResponseNotification(IUserRelationship userRelationship, string messageKey, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[OmniCommonButtonNotificationController::SetPersonalOfficeInvitationSentResponseNotification] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }

        public override void SetPersonalOfficeVisitFriendSpaceFullEventNotification(IUserRelationship userRelationship, string messageKey, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[OmniCommonButtonNotificationController::SetPersonalOfficeVisitFriendSpaceFullEventNotification] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }

        public override void SetSelectChatRoomMemeberFullNotification(string message, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[OmniCommonButtonNotificationController::SetSelectChatRoomMemeberFullNotification] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }

        public override void SetFriendRequestAcceptNotification(IUserRelationship userRelationship, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[OmniCommonButtonNotificationController::SetFriendRequestAcceptNotification] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }

        public override void SetFriendRequestRejectNotification(IUserRelationship userRelationship, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[OmniCommonButtonNotificationController::SetFriendRequestRejectNotification] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }

        public override void SetFriendRequestSentNotification(IUserRelationship userRelationship, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[OmniCommonButtonNotificationController::SetFriendRequestSentNotification] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }
    }
}
