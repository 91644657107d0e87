namespace VRMeeting.Events.PDS.UI
{
    /// <summary> The published windows were created; the guid of a new window cast to the big screen, if any. </summary>
    public class PDSCreatePublishedWindowsFinishedEvent
    {
        /// <summary>
        /// Guid of the window newly cast to the big screen. The constructor accepts null or empty
        /// without complaint.
        /// </summary>
        public readonly string NewCastToBigScreenWinGuid;

        public PDSCreatePublishedWindowsFinishedEvent(string newCastToBigScreenWinGuid)
        {
            this.NewCastToBigScreenWinGuid = newCastToBigScreenWinGuid;
        }
    }
}
