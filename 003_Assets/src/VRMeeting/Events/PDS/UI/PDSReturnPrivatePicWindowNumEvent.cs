namespace VRMeeting.Events.PDS.UI
{
    /// <summary> How many private picture windows are open. </summary>
    public class PDSReturnPrivatePicWindowNumEvent
    {
        /// <summary>
        /// Count at the time of sending. A new count needs a new event.
        /// </summary>
        public readonly int number;

        public PDSReturnPrivatePicWindowNumEvent(int number)
        {
            this.number = number;
        }
    }
}
