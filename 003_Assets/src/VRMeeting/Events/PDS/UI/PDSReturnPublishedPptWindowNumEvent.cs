namespace VRMeeting.Events.PDS.UI
{
    /// <summary> How many published ppt windows are open. </summary>
    public class PDSReturnPublishedPptWindowNumEvent
    {
        /// <summary>
        /// Count at the time of sending. Zero means no published ppt window is open.
        /// </summary>
        public readonly int number;

        public PDSReturnPublishedPptWindowNumEvent(int number)
        {
            this.number = number;
        }
    }
}
