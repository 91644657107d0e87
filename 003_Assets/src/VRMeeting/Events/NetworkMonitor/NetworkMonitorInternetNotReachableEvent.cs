namespace VRMeeting.Events.NetworkMonitor
{
    /// <summary>
    /// Raised when the network monitor finds that the internet can't be reached.
    /// </summary>
    public class NetworkMonitorInternetNotReachableEvent
    {
    }
}
