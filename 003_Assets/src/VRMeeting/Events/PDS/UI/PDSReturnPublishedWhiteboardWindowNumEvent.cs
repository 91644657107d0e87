namespace VRMeeting.Events.PDS.UI
{
    /// <summary> How many published whiteboard windows are open. </summary>
    public class PDSReturnPublishedWhiteboardWindowNumEvent
    {
        /// <summary>
        /// Count at the time of sending. Zero means no published whiteboard window is open.
        /// </summary>
        public readonly int number;

        public PDSReturnPublishedWhiteboardWindowNumEvent(int number)
        {
            this.number = number;
        }
    }
}
