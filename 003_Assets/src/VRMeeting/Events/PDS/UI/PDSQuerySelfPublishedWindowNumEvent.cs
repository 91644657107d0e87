namespace VRMeeting.Events.PDS.UI
{
    /// <summary> Asks how many windows I published. </summary>
    public class PDSQuerySelfPublishedWindowNumEvent
    {
        /// <summary>
        /// No data. The type alone asks for my published window count.
        /// </summary>
        public PDSQuerySelfPublishedWindowNumEvent()
        {
        }
    }
}
