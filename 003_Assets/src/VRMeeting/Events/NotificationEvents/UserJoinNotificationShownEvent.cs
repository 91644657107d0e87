namespace VRMeeting.Events.NotificationEvents
{
    // A notification of a user joining the room was shown.
    public class UserJoinNotificationShownEvent
    {
        /// <summary>
        /// No payload, because the event type itself is the whole message.
        /// </summary>
        public UserJoinNotificationShownEvent()
        {
        }
    }
}
