namespace VRMeeting.Events.AppEvents
{
    /// <summary>
    /// Sent when going to another room through the portal of the super app succeeded.
    /// </summary>
    public class ViverseUseSuperAppPortalTransitToOtherRoomSuccessEvent
    {
    }
}
