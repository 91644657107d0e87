namespace VRMeeting.Events.AvatarEvents
{
    /// <summary>
    /// Carries no data; sending the event is the whole signal.
    /// </summary>
    public class AvatarBodyCombineEvent
    {
    }
}
