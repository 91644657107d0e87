namespace VRMeeting.Events.PDS.UI.FloatingUi
{
    /// <summary> Asks the floating ui device for its windows; answered by PDSReturnFloatingWindowsEvent. </summary>
    public class PDSQueryFloatingWindowsEvent
    {
        /// <summary>
        /// Carries no fields. The event type alone is the request.
        /// </summary>
        public PDSQueryFloatingWindowsEvent()
        {
        }
    }
}
