using System;
using VRMeeting.Notification;
using VRMeeting.Users;

namespace VRMeeting.Altatro.VFB.Events
{
    // Asks to show a common toast with an icon and a message.
    public class CreateOmniCommonNotificationEvent
    {
        public readonly OmniCommonNotificationView.NotificationIcon iconType;
        public readonly string message;
        // Seconds to show; 0 means the default duration.
        public readonly float duration;
        public readonly bool blockByDoNotDisturb;
        public readonly Action notificationDisappearCallback;
        public readonly User user;

        /// <summary>
        /// Duration stays 0, so the default duration applies.
        /// </summary>
        public CreateOmniCommonNotificationEvent(OmniCommonNotificationView.NotificationIcon inIconType, string inMessage, bool inBlockByDoNotDisturb = false,
            Action inNotificationDisappearCallback = null, User inUser = null)
        {
            iconType = inIconType;
            message = inMessage;
            blockByDoNotDisturb = inBlockByDoNotDisturb;
            notificationDisappearCallback = inNotificationDisappearCallback;
            user = inUser;
        }

        /// <summary>
        /// No disappear callback and no user are set. A duration of 0 here also means the default.
        /// </summary>
        public CreateOmniCommonNotificationEvent(OmniCommonNotificationView.NotificationIcon inIconType, float inDuration, string inMessage, bool inBlockByDoNotDisturb = false)
        {
            iconType = inIconType;
            duration = inDuration;
            message = inMessage;
            blockByDoNotDisturb = inBlockByDoNotDisturb;
        }

        /// <summary>
        /// Duration stays 0, the default, and blockByDoNotDisturb stays false.
        /// </summary>
        public CreateOmniCommonNotificationEvent(OmniCommonNotificationView.NotificationIcon iconType, string message, bool defaultDisplayDuration,
            Action notificationDisappearCallback, object client)
        {
            this.iconType = iconType;
            this.message = message;
            this.notificationDisappearCallback = notificationDisappearCallback;
            // A client that is null or not a User leaves user null. The cast throws no exception.
            user = client as User;
        }
    }
}
