namespace VRMeeting.Events.PDS.UI
{
    /// <summary> Asks how many private virtual desktop windows are open. </summary>
    public class PDSQueryPrivateVirDesktopWindowNumEvent
    {
        /// <summary>
        /// No data. The type alone asks for the private virtual desktop count.
        /// </summary>
        public PDSQueryPrivateVirDesktopWindowNumEvent()
        {
        }
    }
}
