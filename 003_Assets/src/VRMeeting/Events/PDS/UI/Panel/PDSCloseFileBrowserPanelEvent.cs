namespace VRMeeting.Events.PDS.UI.Panel
{
    /// <summary> Asks the window stack to close the file browser panel. </summary>
    public class PDSCloseFileBrowserPanelEvent
    {
        /// <summary>
        /// Carries no fields. The event type alone is the request.
        /// </summary>
        public PDSCloseFileBrowserPanelEvent()
        {
        }
    }
}
