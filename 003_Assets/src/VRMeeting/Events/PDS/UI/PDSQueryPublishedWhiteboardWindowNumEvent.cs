namespace VRMeeting.Events.PDS.UI
{
    /// <summary> Asks how many published whiteboard windows are open. </summary>
    public class PDSQueryPublishedWhiteboardWindowNumEvent
    {
        /// <summary>
        /// No data. The type alone asks for the published whiteboard count.
        /// </summary>
        public PDSQueryPublishedWhiteboardWindowNumEvent()
        {
        }
    }
}
