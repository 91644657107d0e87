namespace VRMeeting.Events.PDS.UI
{
    /// <summary> How many published virtual desktop windows are open. </summary>
    public class PDSReturnPublishedVirDesktopWindowNumEvent
    {
        /// <summary>
        /// Count at the time of sending. A new count needs a new event.
        /// </summary>
        public readonly int number;

        public PDSReturnPublishedVirDesktopWindowNumEvent(int number)
        {
            this.number = number;
        }
    }
}
