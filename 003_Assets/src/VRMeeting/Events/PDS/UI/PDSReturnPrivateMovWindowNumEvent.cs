namespace VRMeeting.Events.PDS.UI
{
    /// <summary> How many private movie windows are open. </summary>
    public class PDSReturnPrivateMovWindowNumEvent
    {
        /// <summary>
        /// Count at the time of sending. A new count needs a new event.
        /// </summary>
        public readonly int number;

        public PDSReturnPrivateMovWindowNumEvent(int number)
        {
            this.number = number;
        }
    }
}
