namespace VRMeeting.Events.PDS.UI
{
    /// <summary> Asks the window stack for its published windows. </summary>
    public class PDSRetrievePublishedWindowEvent
    {
        /// <summary>
        /// Carries no fields. The event type alone is the request.
        /// </summary>
        public PDSRetrievePublishedWindowEvent()
        {
        }
    }
}
