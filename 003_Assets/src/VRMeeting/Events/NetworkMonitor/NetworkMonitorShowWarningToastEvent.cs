using VRMeeting.NetworkMonitor;

namespace VRMeeting.Events.NetworkMonitor
{
    /// <summary>
    /// Asks to show or hide the toast that warns about a weak network, and which connection it is about.
    /// </summary>
    public class NetworkMonitorShowWarningToastEvent
    {
        /// <summary>
        /// One event both shows and hides the toast; target names the connection in either case.
        /// </summary>
        public readonly bool isShow;
        public readonly NetworkMonitorTarget target;

        public NetworkMonitorShowWarningToastEvent(bool isShow, NetworkMonitorTarget target)
        {
            this.isShow = isShow;
            this.target = target;
        }
    }
}
