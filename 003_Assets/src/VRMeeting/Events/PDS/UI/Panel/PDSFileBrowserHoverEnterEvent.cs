namespace VRMeeting.Events.PDS.UI.Panel
{
    /// <summary> The pointer entered the file browser panel. </summary>
    public class PDSFileBrowserHoverEnterEvent
    {
        /// <summary>
        /// Carries no fields, so it does not say which hand or pointer entered.
        /// </summary>
        public PDSFileBrowserHoverEnterEvent()
        {
        }
    }
}
