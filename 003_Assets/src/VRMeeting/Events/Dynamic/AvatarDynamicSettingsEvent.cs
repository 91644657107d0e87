namespace VRMeeting.Events.Dynamic
{
    // Asks to apply the dynamic avatar settings again.
    public class AvatarDynamicSettingsEvent
    {
    }
}
