namespace VRMeeting.Events.PDS.UI.ContentWindow
{
    /// <summary> Turns off the audio of a virtual desktop window. </summary>
    public class PDSContentWindowVirtualDesktopDisableAudioEvent
    {
        /// <summary>
        /// Instance id of the window; it pairs with the enable audio event.
        /// </summary>
        public readonly int goInstanceId;

        public PDSContentWindowVirtualDesktopDisableAudioEvent(int goInstanceId)
        {
            this.goInstanceId = goInstanceId;
        }
    }
}
