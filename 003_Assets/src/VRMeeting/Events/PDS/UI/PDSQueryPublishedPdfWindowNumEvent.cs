namespace VRMeeting.Events.PDS.UI
{
    /// <summary> Asks how many published pdf windows are open. </summary>
    public class PDSQueryPublishedPdfWindowNumEvent
    {
        /// <summary>
        /// No data. The type alone asks for the published pdf count.
        /// </summary>
        public PDSQueryPublishedPdfWindowNumEvent()
        {
        }
    }
}
