/*
 * Drives one on-screen notification for the VR target. Each Set… method asks the attached view to
 * prepare an icon, passing it a callback, and then writes the localized message text. When the
 * view reports that the icon is ready or has failed, the callback tells the caller that the
 * notification has loaded, fades it in, and starts a timer coroutine. That coroutine fades the
 * notification out after the display duration and then runs the caller's destroyed callback. The
 * view starts fully transparent, and it keeps only one pending icon callback, so a newer Set… call
 * supersedes an earlier one.
 */
using FriendGraph;
using SmartLocalization;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Users;

namespace VRMeeting.Notification
{
    public class ParticipantInfoNotificationController : IParticipantInfoNotificationController
    {
        /// <summary>
        /// Fetched from the same GameObject in Awake; every method here dereferences it, so the
        /// view component must be present before any call.
        /// </summary>
        private ParticipantInfoNotificationView notificationView;

        public override NotificationVisibleTargetMode TargetMode => NotificationVisibleTargetMode.VR;

        /// <summary>
        /// The icon is the user's avatar snapshot. The text is the user's name in bold followed
        /// directly by the join string; for example, name "Ann" with text " joined" gives
        /// "&lt;b&gt;Ann&lt;/b&gt; joined".
        /// </summary>
        public override void SetMeetingRoomNotificationInfo(User user, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            // Runs once the view finishes the icon request, whether it succeeded or failed; the
            // caller learns of the load before the fade starts, and the display timer counts from
            // that point rather than from this call.
            notificationView.SetSnapshot(user, () =>
            {
                onNotificationLoadedCallback?.Invoke();
                FadeIn();
                StartCoroutine(DelayDestroy(displayDuration, onDestroyedCallback));
            });
            // Set after the icon request; if the icon resolves synchronously, FadeIn has already
            // begun, but the fade coroutine waits one frame before raising alpha, so the text is
            // in place before anything becomes visible.
            notificationView.SetMessage(user.Profile.Name, LanguageManager.Instance.GetTextValue("STRING_Notification_UserJoin"));
        }

        /// <summary>
        /// The standing icon is applied and reported synchronously, so fade-in and the timer start
        /// before the message is written within this same call.
        /// </summary>
        public override void SetMeetingRoomFullNotification(float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            notificationView.SetStandingIconFormat(() =>
            {
                onNotificationLoadedCallback?.Invoke();
                FadeIn();
                StartCoroutine(DelayDestroy(displayDuration, onDestroyedCallback));
            });
            notificationView.SetMessage(LanguageManager.Instance.GetTextValue("STRING_VIverse_MessageMenu_Content_MeetingRoom_Full"));
        }

        /// <summary>
        /// sKey selects the localized template and names fill its placeholders in order; for
        /// example, "{0} invited {1}" with names ["A", "B"] gives "A invited B", while a null or
        /// empty names array leaves the template unformatted.
        /// </summary>
        public override void SetPersonalOfficeNotification(string sKey, string[] names, User user, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
			Debug.Log("[ParticipantInfoNotificationController]:[SetPersonalOfficeNotification]");

			notificationView.SetSnapshot(user, () =>
			{
				onNotificationLoadedCallback?.Invoke();
				FadeIn();
				StartCoroutine(DelayDestroy(displayDuration, onDestroyedCallback));
			});
			notificationView.SetPersonalOfficeMessage(names, LanguageManager.Instance.GetTextValue(sKey));
        }

		/// <summary>
		/// The user's name fills {0} in sKey's template; a template with a higher placeholder index
		/// makes string.Format throw.
		/// </summary>
		public override void SetSafeZoneNotification(User user, string sKey, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            notificationView.SetSnapshot(user, () =>
            {
                onNotificationLoadedCallback?.Invoke();
                FadeIn();
                StartCoroutine(DelayDestroy(displayDuration, onDestroyedCallback));
            });
            notificationView.SetFormatMessage(LanguageManager.Instance.GetTextValue(sKey), user.Profile.Name);
        }

        /// <summary>
        /// The icon comes from a URL rather than a User, so it goes through the view's
        /// cache-or-download path.
        /// </summary>
        public override void SetFriendGraphReceivedFriendRequestNotification(IUserRelationship userRelationship, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            notificationView.SetSnapshot(userRelationship.HeadIconDataUrl, () =>
            {
                onNotificationLoadedCallback?.Invoke();
                FadeIn();
                StartCoroutine(DelayDestroy(displayDuration, onDestroyedCallback));
            });
            notificationView.SetFormatMessage(LanguageManager.Instance.GetTextValue("STRING_Notification_AddressBook_AddFriendRequest"), userRelationship.Name);
        }

        public override void SetFriendGraphFriendListChangedNotification(IUserRelationship userRelationship, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            notificationView.SetSnapshot(userRelationship.HeadIconDataUrl, () =>
            {
                onNotificationLoadedCallback?.Invoke();
                FadeIn();
                StartCoroutine(DelayDestroy(displayDuration, onDestroyedCallback));
            });

            // The English fallback applies only when the lookup returns null; {0} becomes the
            // relationship's name.
            string message = LanguageManager.Instance.GetTextValue("STRING_Notification_AddressBook_FriendRequestAccepted") ?? "{0} accepted your friend request";

            notificationView.SetFormatMessage(message, userRelationship.Name);
        }

        /// <summary>
        /// Takes the name and icon URL directly; an empty URL skips the icon and runs the load
        /// callback at once.
        /// </summary>
        public override void SetFriendGraphFriendNoteChangedNotification(string name, string iconUrl, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            notificationView.SetSnapshot(iconUrl, () =>
            {
                onNotificationLoadedCallback?.Invoke();
                FadeIn();
                StartCoroutine(DelayDestroy(displayDuration, onDestroyedCallback));
            });
            string message = LanguageManager.Instance.GetTextValue("STRING_Notification_AddressBook_NewMessage") ?? "New message from {0}";
            notificationView.SetFormatMessage(message, name);
        }

        /// <summary>
        /// Only the icon is personalized here; the message has no placeholder filled from the
        /// relationship.
        /// </summary>
        public override void SetPersonalOfficeInvitationSentNotification(IUserRelationship userRelationship, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            notificationView.SetSnapshot(userRelationship.HeadIconDataUrl, () =>
            {
                onNotificationLoadedCallback?.Invoke();
                FadeIn();
                StartCoroutine(DelayDestroy(displayDuration, onDestroyedCallback));
            });
            notificationView.SetMessage(LanguageManager.Instance.GetTextValue("STRING_PersonalOffice_Notification_Request_Sent"));
        }

        public override void SetFriendRequestAcceptNotification(IUserRelationship userRelationship, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            notificationView.SetSnapshot(userRelationship.HeadIconDataUrl, () =>
            {
                onNotificationLoadedCallback?.Invoke();
                FadeIn();
                StartCoroutine(DelayDestroy(displayDuration, onDestroyedCallback));
            });

            string message = LanguageManager.Instance.GetTextValue("STRING_AddressBook_PendingRequest_Friend_Request_Accepted_Toast") ?? "{0} is now your friend";
            notificationView.SetFormatMessage(message, userRelationship.Name);
        }

        /// <summary>
        /// The relationship supplies only the icon; the text is fixed.
        /// </summary>
        public override void SetFriendRequestRejectNotification(IUserRelationship userRelationship, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            notificationView.SetSnapshot(userRelationship.HeadIconDataUrl, () =>
            {
                onNotificationLoadedCallback?.Invoke();
                FadeIn();
                StartCoroutine(DelayDestroy(displayDuration, onDestroyedCallback));
            });
            notificationView.SetMessage(LanguageManager.Instance.GetTextValue("STRING_AddressBook_PendingRequest_Friend_Request_Canceled_Toast"));
        }

        public override void SetFriendRequestSentNotification(IUserRelationship userRelationship, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            notificationView.SetSnapshot(userRelationship.HeadIconDataUrl, () =>
            {
                onNotificationLoadedCallback?.Invoke();
                FadeIn();
                StartCoroutine(DelayDestroy(displayDuration, onDestroyedCallback));
            });
            notificationView.SetMessage(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Friend_Request_Sent_Toast"));
        }

        /// <summary>
        /// messageKey lets the caller choose the response template, and the relationship's name
        /// fills {0}.
        /// </summary>
        public override void SetPersonalOfficeInvitationSentResponseNotification(IUserRelationship userRelationship, string messageKey, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            notificationView.SetSnapshot(userRelationship.HeadIconDataUrl, () =>
            {
                onNotificationLoadedCallback?.Invoke();
                FadeIn();
                StartCoroutine(DelayDestroy(displayDuration, onDestroyedCallback));
            });
            notificationView.SetFormatMessage(LanguageManager.Instance.GetTextValue(messageKey), userRelationship.Name);
        }

        public override void SetPersonalOfficeVisitFriendSpaceFullEventNotification(IUserRelationship userRelationship, string messageKey, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            notificationView.SetSnapshot(userRelationship.HeadIconDataUrl, () =>
            {
                onNotificationLoadedCallback?.Invoke();
                FadeIn();
                StartCoroutine(DelayDestroy(displayDuration, onDestroyedCallback));
            });
            notificationView.SetFormatMessage(LanguageManager.Instance.GetTextValue(messageKey), userRelationship.Name);
        }

        /// <summary>
        /// message is shown verbatim with the standing icon; no localization lookup happens here.
        /// </summary>
        public override void SetSelectChatRoomMemeberFullNotification(string message, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            notificationView.SetStandingIconFormat(() =>
            {
                onNotificationLoadedCallback?.Invoke();
                FadeIn();
                StartCoroutine(DelayDestroy(displayDuration, onDestroyedCallback));
            });
            notificationView.SetMessage(message);
        }

        /// <summary>
        /// The text is displayed exactly as passed in messageKey, chat is not read, and the
        /// standing icon is used.
        /// </summary>
        public override void SetFriendGraphInvitationSentNotification(IChat chat, string messageKey, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            notificationView.SetStandingIconFormat(() =>
            {
                onNotificationLoadedCallback?.Invoke();
                FadeIn();
                StartCoroutine(DelayDestroy(displayDuration, onDestroyedCallback));
            });
            notificationView.SetMessage(messageKey);
        }

        public override void FadeIn()
        {
            notificationView.FadeIn();
        }

        /// <summary>
        /// callback runs only when the fade-out reaches zero alpha; a later FadeIn or StopFading
        /// cancels it before then.
        /// </summary>
        public override void FadeOut(Action callback)
        {
            notificationView.FadeOut(callback);
        }

        /// <summary>
        /// Freezes alpha at its current value; a pending FadeOut callback is then never run.
        /// </summary>
        public override void StopFading()
        {
            notificationView.StopFading();
        }

        /// <summary>
        /// Virtual so subclasses can fetch extra components after this one; alpha 0 keeps the
        /// notification hidden until the first FadeIn.
        /// </summary>
        protected virtual void Awake()
        {
            notificationView = GetComponent<ParticipantInfoNotificationView>();
            notificationView.SetAlpha(0f);
        }

        /// <summary>
        /// WaitForSeconds uses scaled game time. Nothing is destroyed here: the method only starts
        /// a fade-out whose completion runs onDestroyedCallback. With time 3, the fade-out begins 3
        /// seconds after the icon is ready.
        /// </summary>
        public override IEnumerator DelayDestroy(float time, Action onDestroyedCallback)
        {
            yield return new WaitForSeconds(time);

            FadeOut(onDestroyedCallback);
        }

        /// <summary>
        /// Not supported by this controller: both callbacks run immediately so the caller's flow
        /// completes, and the notification stays transparent.
        /// </summary>
        public override void SetNotificationInfoWithAvatar(User user, string inMsg, float inDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback = null)
        {
            Debug.LogError($"[ParticipantInfoNotificationController::SetNotificationInfoWithAvatar] Doesn't support this notification.");
            onNotificationLoadedCallback?.Invoke();
            onDestroyedCallback?.Invoke();
        }
    }
}
