namespace VRMeeting.Events.AvatarEvents
{
    /// <summary>
    /// Carries no data; receivers only learn that the warning was raised.
    /// </summary>
    public class LargeAvatarFileWarningEvent
    {
    }
}
