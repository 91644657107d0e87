namespace VRMeeting.Events.PDS.UI.Panel
{
    /// <summary> Asks the window stack to close the settings panel. </summary>
    public class PDSCloseSettingsPanelEvent
    {
        /// <summary>
        /// Carries no fields. The event type alone is the request.
        /// </summary>
        public PDSCloseSettingsPanelEvent()
        {
        }
    }
}
