namespace VRMeeting.Events.PDS.UI.ContentWindow
{
    /// <summary> Closes the windows that I published. </summary>
    public class PDSClearSelfPublishedWindowsEvent
    {
        /// <summary>
        /// No payload. It applies only to windows the local user published.
        /// </summary>
        public PDSClearSelfPublishedWindowsEvent()
        {
        }
    }
}
