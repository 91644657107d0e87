namespace VRMeeting.Events.PDS.UI.ContentWindow
{
    /// <summary> A virtual desktop window closed. </summary>
    public class PDSContentWindowVirtualDesktopCloseEvent
    {
        /// <summary>
        /// The int instance id of the closed window, not the object itself.
        /// </summary>
        public readonly int goInstanceId;

        public PDSContentWindowVirtualDesktopCloseEvent(int goInstanceId)
        {
            this.goInstanceId = goInstanceId;
        }
    }
}
