namespace VRMeeting.Events.PDS.UI
{
    /// <summary> How many published movie windows are open. </summary>
    public class PDSReturnPublishedMovWindowNumEvent
    {
        /// <summary>
        /// Count at the time of sending. A new count needs a new event.
        /// </summary>
        public readonly int number;

        public PDSReturnPublishedMovWindowNumEvent(int number)
        {
            this.number = number;
        }
    }
}
