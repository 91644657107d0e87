namespace VRMeeting.Events.PDS.UI.ContentWindow
{
    /// <summary> Closes the streaming windows that I published. </summary>
    public class PDSClearSelfStremingPublishedWindowsEvent
    {
        /// <summary>
        /// No payload. It is narrower than PDSClearSelfPublishedWindowsEvent and covers streaming
        /// windows only.
        /// </summary>
        public PDSClearSelfStremingPublishedWindowsEvent()
        {
        }
    }
}
