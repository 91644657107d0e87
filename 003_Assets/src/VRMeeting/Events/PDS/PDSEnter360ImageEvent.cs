namespace VRMeeting.Events.PDS
{
    /// <summary> A 360 image was entered. </summary>
    public class PDSEnter360ImageEvent
    {
        /// <summary>
        /// No payload. It pairs with PDSExit360ImageEvent to bracket the 360 view.
        /// </summary>
        public PDSEnter360ImageEvent()
        {
        }
    }
}
