namespace VRMeeting.Events.PDS.UI
{
    /// <summary> How many private ppt windows are open. </summary>
    public class PDSReturnPrivatePptWindowNumEvent
    {
        /// <summary>
        /// Count at the time of sending. Zero means no private ppt window is open.
        /// </summary>
        public readonly int number;

        public PDSReturnPrivatePptWindowNumEvent(int number)
        {
            this.number = number;
        }
    }
}
