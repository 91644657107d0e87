namespace VRMeeting.Events.PDS.UI
{
    /// <summary> Asks how many published ppt windows are open. </summary>
    public class PDSQueryPublishedPptWindowNumEvent
    {
        /// <summary>
        /// No data. The type alone asks for the published ppt count.
        /// </summary>
        public PDSQueryPublishedPptWindowNumEvent()
        {
        }
    }
}
