using VRMeeting.Notification;

namespace VRMeeting.Events.AssembleGroup
{
    // Asks to show the assemble group toast: a text with the requester's name in it, for a count down.
    public class CreateAssembleGroupNotificationEvent
    {
        /// <summary>
        /// Icon shown with the toast.
        /// </summary>
        public readonly OmniCommonNotificationView.NotificationIcon iconType;
        // The (localized) text, with {0} for the value.
        public readonly string stringKey;
        /// <summary>
        /// The value that takes the place of {0} in stringKey.
        /// </summary>
        public readonly string stringValue;
        // Seconds to show; 0 means the default duration.
        public readonly float duration;

        /// <summary>
        /// Callers that leave out inDuration pass 0 and so get the default duration.
        /// </summary>
        public CreateAssembleGroupNotificationEvent(OmniCommonNotificationView.NotificationIcon inIconType, string inStringKey, string inStringValue, float inDuration = 0f)
        {
            iconType = inIconType;
            stringKey = inStringKey;
            stringValue = inStringValue;
            duration = inDuration;
        }
    }
}
