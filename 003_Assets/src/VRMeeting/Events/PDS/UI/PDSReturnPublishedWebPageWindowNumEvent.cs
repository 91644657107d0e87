namespace VRMeeting.Events.PDS.UI
{
    /// <summary> How many published web page windows are open. </summary>
    public class PDSReturnPublishedWebPageWindowNumEvent
    {
        /// <summary>
        /// Count at the time of sending. Zero means no published web page window is open.
        /// </summary>
        public readonly int number;

        public PDSReturnPublishedWebPageWindowNumEvent(int number)
        {
            this.number = number;
        }
    }
}
