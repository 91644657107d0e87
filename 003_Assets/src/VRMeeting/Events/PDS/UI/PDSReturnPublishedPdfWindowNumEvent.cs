namespace VRMeeting.Events.PDS.UI
{
    /// <summary> How many published pdf windows are open. </summary>
    public class PDSReturnPublishedPdfWindowNumEvent
    {
        /// <summary>
        /// Count at the time of sending. Zero means no published pdf window is open.
        /// </summary>
        public readonly int number;

        public PDSReturnPublishedPdfWindowNumEvent(int number)
        {
            this.number = number;
        }
    }
}
