namespace VRMeeting.Events.PDS.UI
{
    /// <summary> How many private web page windows are open. </summary>
    public class PDSReturnPrivateWebPageWindowNumEvent
    {
        /// <summary>
        /// Count at the time of sending. Zero means no private web page window is open.
        /// </summary>
        public readonly int number;

        public PDSReturnPrivateWebPageWindowNumEvent(int number)
        {
            this.number = number;
        }
    }
}
