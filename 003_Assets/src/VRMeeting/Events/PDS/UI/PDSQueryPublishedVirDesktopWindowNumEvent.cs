namespace VRMeeting.Events.PDS.UI
{
    /// <summary> Asks how many published virtual desktop windows are open. </summary>
    public class PDSQueryPublishedVirDesktopWindowNumEvent
    {
        /// <summary>
        /// No data. The type alone asks for the published virtual desktop count.
        /// </summary>
        public PDSQueryPublishedVirDesktopWindowNumEvent()
        {
        }
    }
}
