using FriendGraph;
using System;
using System.Collections;
using UnityEngine;
using VRMeeting.Users;

namespace VRMeeting.Notification
{
    // Base of the participant info notifications (VR and viewer): one notification a call, faded in and destroyed after its duration.
    public abstract class IParticipantInfoNotificationController : MonoBehaviour
    {
        /// <summary>
        /// Whether this controller's notifications are meant for the headset or the viewer mode.
        /// </summary>
        public abstract NotificationVisibleTargetMode TargetMode { get; }

        /// <summary>
        /// Each Set...Notification below defaults to NotSupported. A subclass overrides only the
        /// kinds it shows. For any other kind, callers still get both callbacks, so nothing waits
        /// on a notification that never appears.
        /// </summary>
        public virtual void SetMeetingRoomNotificationInfo(User user, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            this.NotSupported(nameof(SetMeetingRoomNotificationInfo), onNotificationLoadedCallback, onDestroyedCallback);
        }

        public virtual void SetMeetingRoomFullNotification(float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            this.NotSupported(nameof(SetMeetingRoomFullNotification), onNotificationLoadedCallback, onDestroyedCallback);
        }

        public virtual void SetNotificationInfoWithAvatar(User user, string inMsg, float inDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback = null)
        {
            this.NotSupported(nameof(SetNotificationInfoWithAvatar), onNotificationLoadedCallback, onDestroyedCallback);
        }

        public virtual void SetPersonalOfficeNotification(string sKey, string[] names, User user, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            this.NotSupported(nameof(SetPersonalOfficeNotification), onNotificationLoadedCallback, onDestroyedCallback);
        }

        public virtual void SetSafeZoneNotification(User user, string sKey, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            this.NotSupported(nameof(SetSafeZoneNotification), onNotificationLoadedCallback, onDestroyedCallback);
        }

        public virtual void SetFriendGraphReceivedFriendRequestNotification(IUserRelationship userRelationship, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            this.NotSupported(nameof(SetFriendGraphReceivedFriendRequestNotification), onNotificationLoadedCallback, onDestroyedCallback);
        }

        public virtual void SetFriendGraphFriendListChangedNotification(IUserRelationship userRelationship, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            this.NotSupported(nameof(SetFriendGraphFriendListChangedNotification), onNotificationLoadedCallback, onDestroyedCallback);
        }

        public virtual void SetFriendGraphFriendNoteChangedNotification(string name, string iconUrl, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            this.NotSupported(nameof(SetFriendGraphFriendNoteChangedNotification), onNotificationLoadedCallback, onDestroyedCallback);
        }

        public virtual void SetFriendGraphInvitationSentNotification(IChat chat, string messageKey, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            this.NotSupported(nameof(SetFriendGraphInvitationSentNotification), onNotificationLoadedCallback, onDestroyedCallback);
        }

        public virtual void SetPersonalOfficeInvitationSentNotification(IUserRelationship userRelationship, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            this.NotSupported(nameof(SetPersonalOfficeInvitationSentNotification), onNotificationLoadedCallback, onDestroyedCallback);
        }

        public virtual void SetPersonalOfficeInvitationSentResponseNotification(IUserRelationship userRelationship, string messageKey, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            this.NotSupported(nameof(SetPersonalOfficeInvitationSentResponseNotification), onNotificationLoadedCallback, onDestroyedCallback);
        }

        public virtual void SetPersonalOfficeVisitFriendSpaceFullEventNotification(IUserRelationship userRelationship, string messageKey, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            this.NotSupported(nameof(SetPersonalOfficeVisitFriendSpaceFullEventNotification), onNotificationLoadedCallback, onDestroyedCallback);
        }

        public virtual void SetSelectChatRoomMemeberFullNotification(string message, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            this.NotSupported(nameof(SetSelectChatRoomMemeberFullNotification), onNotificationLoadedCallback, onDestroyedCallback);
        }

        public virtual void SetFriendRequestAcceptNotification(IUserRelationship userRelationship, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            this.NotSupported(nameof(SetFriendRequestAcceptNotification), onNotificationLoadedCallback, onDestroyedCallback);
        }

        public virtual void SetFriendRequestRejectNotification(IUserRelationship userRelationship, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            this.NotSupported(nameof(SetFriendRequestRejectNotification), onNotificationLoadedCallback, onDestroyedCallback);
        }

        public virtual void SetFriendRequestSentNotification(IUserRelationship userRelationship, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            this.NotSupported(nameof(SetFriendRequestSentNotification), onNotificationLoadedCallback, onDestroyedCallback);
        }

        /// <summary>
        /// Makes the notification visible. Subclasses start it transparent in Awake, so nothing
        /// shows until this runs.
        /// </summary>
        public abstract void FadeIn();

        /// <summary>
        /// In the shown subclasses, this is how the destroyed callback reaches the caller.
        /// DelayDestroy passes it here instead of calling it directly.
        /// </summary>
        public abstract void FadeOut(Action callback);

        /// <summary>
        /// Stops a fade that is in progress. The button handlers call this before running their
        /// callbacks.
        /// </summary>
        public abstract void StopFading();

        /// <summary>
        /// Meant to run as a coroutine. It waits time seconds, then fades out and hands
        /// onDestroyedCallback to FadeOut.
        /// </summary>
        public abstract IEnumerator DelayDestroy(float time, Action onDestroyedCallback);

        // A notification kind the controller doesn't show: logged, and both callbacks called at once.
        private void NotSupported(string methodName, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            Debug.LogError("[" + this.GetType().Name + "::" + methodName + "] " +
                "Doesn't support this notification.");

            // The order is loaded first, then destroyed, the same order a shown notification
            // gives. A caller that ties cleanup to the second callback still gets it.
            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }
    }
}
