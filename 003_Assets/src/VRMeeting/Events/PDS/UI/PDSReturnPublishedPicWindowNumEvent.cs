namespace VRMeeting.Events.PDS.UI
{
    /// <summary> How many published picture windows are open. </summary>
    public class PDSReturnPublishedPicWindowNumEvent
    {
        /// <summary>
        /// Count at the time of sending. A new count needs a new event.
        /// </summary>
        public readonly int number;

        public PDSReturnPublishedPicWindowNumEvent(int number)
        {
            this.number = number;
        }
    }
}
