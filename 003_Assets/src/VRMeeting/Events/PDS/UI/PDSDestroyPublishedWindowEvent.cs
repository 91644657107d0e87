namespace VRMeeting.Events.PDS.UI
{
    /// <summary> A published window was destroyed. </summary>
    public class PDSDestroyPublishedWindowEvent
    {
        /// <summary>
        /// The destroyed window's guid, kept as a string like the keys in
        /// PDSReturnPublishedWindowEvent.
        /// </summary>
        public readonly string guid;

        public PDSDestroyPublishedWindowEvent(string guid)
        {
            this.guid = guid;
        }
    }
}
