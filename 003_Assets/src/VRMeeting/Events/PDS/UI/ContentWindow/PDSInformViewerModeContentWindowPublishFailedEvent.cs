namespace VRMeeting.Events.PDS.UI.ContentWindow
{
    /// <summary> Publishing a window failed (shown by the viewer mode ui). </summary>
    public class PDSInformViewerModeContentWindowPublishFailedEvent
    {
        /// <summary>
        /// Error text for display, stored as given, including null.
        /// </summary>
        public readonly string error;

        public PDSInformViewerModeContentWindowPublishFailedEvent(string error)
        {
            this.error = error;
        }
    }
}
