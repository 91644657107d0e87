namespace VRMeeting.Events.PDS.UI
{
    /// <summary> Asks the window stack for the windows of one owner. </summary>
    public class PDSQueryWindowByOwnerEvent
    {
        /// <summary>
        /// Owner id kept as a string. Nothing here checks it for null or empty.
        /// </summary>
        public readonly string windowOwnerId;

        public PDSQueryWindowByOwnerEvent(string windowOwnerId)
        {
            this.windowOwnerId = windowOwnerId;
        }
    }
}
