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
        public abstract NotificationVisibleTargetMode TargetMode { get; }

        public abstract void SetMeetingRoomNotificationInfo(User user, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback);

        public abstract void SetMeetingRoomFullNotification(float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback);

        public abstract void SetNotificationInfoWithAvatar(User user, string inMsg, float inDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback = null);

        public abstract void SetPersonalOfficeNotification(string sKey, string[] names, User user, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback);

        public abstract void SetSafeZoneNotification(User user, string sKey, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback);

        public abstract void SetFriendGraphReceivedFriendRequestNotification(IUserRelationship userRelationship, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback);

        public abstract void SetFriendGraphFriendListChangedNotification(IUserRelationship userRelationship, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback);

        public abstract void SetFriendGraphFriendNoteChangedNotification(string name, string iconUrl, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback);

        public abstract void SetFriendGraphInvitationSentNotification(IChat chat, string messageKey, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback);

        public abstract void SetPersonalOfficeInvitationSentNotification(IUserRelationship userRelationship, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback);

        public abstract void SetPersonalOfficeInvitationSentResponseNotification(IUserRelationship userRelationship, string messageKey, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback);

        public abstract void SetPersonalOfficeVisitFriendSpaceFullEventNotification(IUserRelationship userRelationship, string messageKey, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback);

        public abstract void SetSelectChatRoomMemeberFullNotification(string message, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback);

        public abstract void SetFriendRequestAcceptNotification(IUserRelationship userRelationship, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback);

        public abstract void SetFriendRequestRejectNotification(IUserRelationship userRelationship, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback);

        public abstract void SetFriendRequestSentNotification(IUserRelationship userRelationship, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback);

        public abstract void FadeIn();

        public abstract void FadeOut(Action callback);

        public abstract void StopFading();

        public abstract IEnumerator DelayDestroy(float time, Action onDestroyedCallback);
    }
}
