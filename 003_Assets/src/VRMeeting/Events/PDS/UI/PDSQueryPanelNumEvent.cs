namespace VRMeeting.Events.PDS.UI
{
    /// <summary> Asks how many panels are open. </summary>
    public class PDSQueryPanelNumEvent
    {
        /// <summary>
        /// Carries no fields. The event type alone makes the request.
        /// </summary>
        public PDSQueryPanelNumEvent()
        {
        }
    }
}
