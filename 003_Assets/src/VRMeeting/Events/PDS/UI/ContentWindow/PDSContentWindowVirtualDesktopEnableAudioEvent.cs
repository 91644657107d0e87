namespace VRMeeting.Events.PDS.UI.ContentWindow
{
    /// <summary> Turns on the audio of a virtual desktop window. </summary>
    public class PDSContentWindowVirtualDesktopEnableAudioEvent
    {
        /// <summary>
        /// Takes the same kind of id as the disable event, so both can target one window.
        /// </summary>
        public readonly int goInstanceId;

        public PDSContentWindowVirtualDesktopEnableAudioEvent(int goInstanceId)
        {
            this.goInstanceId = goInstanceId;
        }
    }
}
