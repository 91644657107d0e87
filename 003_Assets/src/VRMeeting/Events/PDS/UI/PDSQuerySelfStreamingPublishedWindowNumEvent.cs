namespace VRMeeting.Events.PDS.UI
{
    /// <summary> Asks how many streaming windows I published. </summary>
    public class PDSQuerySelfStreamingPublishedWindowNumEvent
    {
        /// <summary>
        /// No data. The type alone asks for my published streaming window count.
        /// </summary>
        public PDSQuerySelfStreamingPublishedWindowNumEvent()
        {
        }
    }
}
