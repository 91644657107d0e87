namespace VRMeeting.Events.AppFlow
{
    /// <summary>
    /// Sent when the online room created all its devices.
    /// </summary>
    public class AllDevicesReadyEvent
    {
    }
}
