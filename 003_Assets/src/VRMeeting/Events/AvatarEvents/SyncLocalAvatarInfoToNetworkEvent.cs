namespace VRMeeting.Events.AvatarEvents
{
    /// <summary>
    /// No payload: the type alone asks for the sync to happen.
    /// </summary>
    public class SyncLocalAvatarInfoToNetworkEvent
    {
    }
}
