namespace VRMeeting.Events.PDS.UI
{
    /// <summary> A content window was created or closed; listeners recount the windows. </summary>
    public class PDSContentWindowNumChangedEvent
    {
        /// <summary>
        /// Holds the id of the window that changed. The new count itself is not carried.
        /// </summary>
        public readonly int goId;

        public PDSContentWindowNumChangedEvent(int goId)
        {
            this.goId = goId;
        }
    }
}
