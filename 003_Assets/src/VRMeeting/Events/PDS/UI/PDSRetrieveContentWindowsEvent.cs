namespace VRMeeting.Events.PDS.UI
{
    /// <summary> Asks the window stack for its content windows. </summary>
    public class PDSRetrieveContentWindowsEvent
    {
        /// <summary>
        /// Carries no fields. The event type alone is the request.
        /// </summary>
        public PDSRetrieveContentWindowsEvent()
        {
        }
    }
}
