namespace VRMeeting.Events.AvatarEvents
{
    /// <summary>
    /// Carries no data; the event type alone is the signal.
    /// </summary>
    public class FirstTimeCreateSelfAvatarEvent
    {
    }
}
