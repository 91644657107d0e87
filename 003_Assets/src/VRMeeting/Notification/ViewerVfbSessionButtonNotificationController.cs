/*
 * Viewer-mode notification card with a confirm button and an optional close button. Like the
 * participant-info controller, it rejects the standard notification requests by logging an error
 * and completing both callbacks at once. SetNotificationSessionInfo is its only display path. It
 * writes the message and button text, stores an opaque data object with the confirm and destroyed
 * callbacks, fades the card in, and schedules an automatic fade-out only for a positive duration.
 * The two click handlers stop the view's current fade and return control through the stored
 * callbacks. This class does not fade out or hide the card after a click.
 */
using FriendGraph;
using System;
using System.Collections;
using UnityEngine;

namespace VRMeeting.Notification
{
    public class ViewerVfbSessionButtonNotificationController : IParticipantInfoNotificationController
    {
        /// <summary>
        /// Protected, so derived controllers can reach it. It must be assigned, because the fade
        /// methods use it without a null check.
        /// </summary>
        [SerializeField]
        protected ViewerVfbSessionButtonNotificationView notificationView = null;
        /// <summary>
        /// Receives the data object from the last SetNotificationSessionInfo call when
        /// OnConfirmButtonClick runs.
        /// </summary>
        private Action<object> confirmButtonCallback;
        /// <summary>
        /// The same callback handed to DelayDestroy. OnCloseButtonClick also invokes it directly.
        /// </summary>
        private Action destroyedCallback;

        /// <summary>
        /// Opaque payload, stored only to be passed back to confirmButtonCallback. This class never
        /// inspects it, and each setup call overwrites it.
        /// </summary>
        private object data;
        public override NotificationVisibleTargetMode TargetMode => NotificationVisibleTargetMode.Viewer;
        /// <summary>
        /// Not shown by this controller. Both callbacks run synchronously, loaded first and then
        /// destroyed.
        /// </summary>
        public override void SetMeetingRoomNotificationInfo(VRMeeting.Users.User user, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[ViewerVfbSessionButtonNotificationController::SetMeetingRoomNotificationInfo] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }
        /// <summary>
        /// Same pattern. No view state changes, and the stored confirm and close callbacks are left
        /// untouched.
        /// </summary>
        public override void SetMeetingRoomFullNotification(float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[ViewerVfbSessionButtonNotificationController::SetMeetingRoomFullNotification] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }

        public override void SetPersonalOfficeNotification(string sKey, string[] names, VRMeeting.Users.User user, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[ViewerVfbSessionButtonNotificationController::SetPersonalOfficeNotification] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }

        public override void SetSafeZoneNotification(VRMeeting.Users.User user, string sKey, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[ViewerVfbSessionButtonNotificationController::SetSafeZoneNotification] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }

        /// <summary>
        /// Friend-graph requests are dropped. The logged method name identifies which request was
        /// refused.
        /// </summary>
        public override void SetFriendGraphReceivedFriendRequestNotification(IUserRelationship userRelationship, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[ViewerVfbSessionButtonNotificationController::SetFriendGraphReceivedFriendRequestNotification] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }

        public override void SetFriendGraphFriendListChangedNotification(IUserRelationship userRelationship, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[ViewerVfbSessionButtonNotificationController::SetFriendGraphFriendListChangedNotification] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }

        public override void SetFriendGraphFriendNoteChangedNotification(string name, string iconUrl, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[ViewerVfbSessionButtonNotificationController::SetFriendGraphFriendNoteChangedNotification] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }

        public override void SetPersonalOfficeInvitationSentNotification(IUserRelationship userRelationship, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[ViewerVfbSessionButtonNotificationController::SetPersonalOfficeInvitationSentNotification] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }

        /// <summary>
        /// messageKey and the relationship are not read. The request completes before returning.
        /// </summary>
        public override void SetPersonalOfficeInvitationSentResponseNotification(IUserRelationship userRelationship, string messageKey, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[ViewerVfbSessionButtonNotificationController::SetPersonalOfficeInvitationSentResponseNotification] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }

        public override void SetPersonalOfficeVisitFriendSpaceFullEventNotification(IUserRelationship userRelationship, string messageKey, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[ViewerVfbSessionButtonNotificationController::SetPersonalOfficeVisitFriendSpaceFullEventNotification] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }

        /// <summary>
        /// Passes through to the view, whose fade replaces any fade already in progress.
        /// </summary>
        public override void FadeIn()
        {
            this.notificationView.FadeIn();
        }

        /// <summary>
        /// The callback runs only after alpha reaches 0, and is lost if interrupted.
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
        /// Starts the card fully transparent so the first FadeIn ramps up from 0.
        /// </summary>
        protected virtual void Awake()
        {
            if (this.notificationView != null)
            {
                this.notificationView.SetAlpha(0);
            }
        }

        /// <summary>
        /// Waits in scaled game time, then fades out. onDestroyedCallback fires only when that
        /// fade-out completes, about 44 frames later.
        /// </summary>
        public override IEnumerator DelayDestroy(float time, Action onDestroyedCallback)
        {
            yield return new WaitForSeconds(time);
            this.FadeOut(onDestroyedCallback);
        }
        public override void SetFriendRequestAcceptNotification(IUserRelationship userRelationship, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[ViewerVfbSessionButtonNotificationController::SetFriendRequestAcceptNotification] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }

        public override void SetFriendRequestRejectNotification(IUserRelationship userRelationship, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[ViewerVfbSessionButtonNotificationController::SetFriendRequestRejectNotification] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }

        public override void SetFriendRequestSentNotification(IUserRelationship userRelationship, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[ViewerVfbSessionButtonNotificationController::SetFriendRequestSentNotification] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }

        public override void SetFriendGraphInvitationSentNotification(IChat chat, string messageKey, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[ViewerVfbSessionButtonNotificationController::SetFriendGraphInvitationSentNotification] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }

        /// <summary>
        /// The chat-room member-full message is discarded. Both callbacks still run.
        /// </summary>
        public override void SetSelectChatRoomMemeberFullNotification(string message, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[ViewerVfbSessionButtonNotificationController::SetSelectChatRoomMemeberFullNotification] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }

        /// <summary>
        /// The close button stays visible unless isCloseButtonHide is true. data and both callbacks
        /// are stored even when the view is missing, so the click handlers still work.
        /// </summary>
        public void SetNotificationSessionInfo(string inMsg, float inDuration, string confirmButtonText, object data, Action<object> confirmButtonCallback, Action onDestroyedCallback = null, bool isCloseButtonHide = false)
        {
            if (null != this.notificationView)
            {
                this.notificationView.SetMessage("", inMsg);
                this.notificationView.SetConfirmButtonText(confirmButtonText);
                this.notificationView.SetCloseButtonVisible(!isCloseButtonHide);
            }
            this.data = data;
            this.confirmButtonCallback = confirmButtonCallback;
            this.destroyedCallback = onDestroyedCallback;

            this.FadeIn();
            // A duration of 0 or less means no auto-dismiss, and the card stays until some caller
            // fades it out. For example, 5 waits five game seconds, fades out over about 44
            // frames, then calls onDestroyedCallback.
            if (inDuration > 0)
            {
                this.StartCoroutine(this.DelayDestroy(inDuration, onDestroyedCallback));
            }
        }


        /// <summary>
        /// StopFading leaves the card at whatever alpha it has reached, then data is passed to the
        /// confirm callback. destroyedCallback is not invoked here. StopFading halts only the
        /// view's fade, so a DelayDestroy started with a positive duration keeps running and can
        /// still fade the card out and call onDestroyedCallback later.
        /// </summary>
        public void OnConfirmButtonClick()
        {
            StopFading();
            this.confirmButtonCallback?.Invoke(data);
        }
        /// <summary>
        /// Invokes destroyedCallback at once, without a fade-out, so the card only leaves the
        /// screen if that callback's owner removes it. A pending DelayDestroy is not stopped here
        /// either.
        /// </summary>
        public void OnCloseButtonClick()
        {
            StopFading();
            this.destroyedCallback?.Invoke();
        }

        /// <summary>
        /// Avatar notices are not supported here. inMsg and the user are dropped, and the optional
        /// destroyed callback is skipped when null.
        /// </summary>
        public override void SetNotificationInfoWithAvatar(VRMeeting.Users.User user, string inMsg, float inDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback = null)
        {
            Debug.LogError("[ViewerVfbSessionButtonNotificationController::SetNotificationInfoWithAvatar] " +
                "Doesn't support this notification.");

            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }
    }
}
