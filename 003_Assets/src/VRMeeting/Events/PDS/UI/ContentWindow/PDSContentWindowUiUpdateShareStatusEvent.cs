namespace VRMeeting.Events.PDS.UI.ContentWindow
{
    /// <summary> The host locked or unlocked sharing. </summary>
    public class PDSContentWindowUiUpdateShareStatusEvent
    {
        /// <summary>
        /// True when the host locked sharing, and false when the host unlocked it.
        /// </summary>
        public readonly bool isLock;

        public PDSContentWindowUiUpdateShareStatusEvent(bool isLock)
        {
            this.isLock = isLock;
        }
    }
}
