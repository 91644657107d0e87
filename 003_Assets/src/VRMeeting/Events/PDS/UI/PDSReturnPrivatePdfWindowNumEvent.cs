namespace VRMeeting.Events.PDS.UI
{
    /// <summary> How many private pdf windows are open. </summary>
    public class PDSReturnPrivatePdfWindowNumEvent
    {
        /// <summary>
        /// Count at the time of sending. Zero means no private pdf window is open.
        /// </summary>
        public readonly int number;

        public PDSReturnPrivatePdfWindowNumEvent(int number)
        {
            this.number = number;
        }
    }
}
