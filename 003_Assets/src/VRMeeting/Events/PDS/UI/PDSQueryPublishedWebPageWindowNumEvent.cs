namespace VRMeeting.Events.PDS.UI
{
    /// <summary> Asks how many published web page windows are open. </summary>
    public class PDSQueryPublishedWebPageWindowNumEvent
    {
        /// <summary>
        /// No data. The type alone asks for the published web page count.
        /// </summary>
        public PDSQueryPublishedWebPageWindowNumEvent()
        {
        }
    }
}
