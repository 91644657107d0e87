namespace VRMeeting.Events.AppFlow
{
    /// <summary>
    /// Sent when the floor logo of the lobby is loaded and shown.
    /// </summary>
    public class FloorLogoReadyEvent
    {
    }
}
