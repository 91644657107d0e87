using VRMeeting.Notification;

namespace VRMeeting.Altatro.VFB.Events
{
    // Asks to show a common toast whose message counts down for the given seconds.
    public class CreateOmniCommonCountdownNotificationEvent
    {
        public readonly OmniCommonNotificationView.NotificationIcon iconType;
        // Seconds of the countdown (and to show).
        public readonly float duration;
        public readonly string message;
        public readonly bool blockByDoNotDisturb;

        /// <summary>
        /// blockByDoNotDisturb defaults to false, so callers must opt in to blocking. The duration
        /// is stored unchecked, so zero or negative values pass on as is.
        /// </summary>
        public CreateOmniCommonCountdownNotificationEvent(OmniCommonNotificationView.NotificationIcon inIconType, float inDuration, string inMessage,
            bool inBlockByDoNotDisturb = false)
        {
            iconType = inIconType;
            duration = inDuration;
            message = inMessage;
            blockByDoNotDisturb = inBlockByDoNotDisturb;
        }
    }
}
