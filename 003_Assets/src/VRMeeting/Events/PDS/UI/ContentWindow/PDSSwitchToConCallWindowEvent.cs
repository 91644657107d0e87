namespace VRMeeting.Events.PDS.UI.ContentWindow
{
    /// <summary> Switches the virtual desktop window to the conference call of a monitor. </summary>
    public class PDSSwitchToConCallWindowEvent
    {
        /// <summary>
        /// Id of the monitor whose conference call the window shows.
        /// </summary>
        public readonly int monitorId;

        public PDSSwitchToConCallWindowEvent(int monitorId)
        {
            this.monitorId = monitorId;
        }
    }
}
