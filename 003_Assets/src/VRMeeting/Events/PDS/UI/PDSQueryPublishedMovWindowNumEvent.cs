namespace VRMeeting.Events.PDS.UI
{
    /// <summary> Asks how many published movie windows are open. </summary>
    public class PDSQueryPublishedMovWindowNumEvent
    {
        /// <summary>
        /// No data. The type alone asks for the published movie count.
        /// </summary>
        public PDSQueryPublishedMovWindowNumEvent()
        {
        }
    }
}
