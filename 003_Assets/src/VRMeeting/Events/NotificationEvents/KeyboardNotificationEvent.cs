namespace VRMeeting.Events.NotificationEvents
{
    // Asks to show the notification that the keyboard was closed because the user is too close to the content.
    public class KeyboardNotificationEvent
    {
    }
}
