namespace VRMeeting.Events.PDS
{
    /// <summary> A 360 image was left. </summary>
    public class PDSExit360ImageEvent
    {
        /// <summary>
        /// No payload. It ends the span begun by PDSEnter360ImageEvent.
        /// </summary>
        public PDSExit360ImageEvent()
        {
        }
    }
}
