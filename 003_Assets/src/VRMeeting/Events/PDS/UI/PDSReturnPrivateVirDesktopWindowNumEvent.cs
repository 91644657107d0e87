namespace VRMeeting.Events.PDS.UI
{
    /// <summary> How many private virtual desktop windows are open. </summary>
    public class PDSReturnPrivateVirDesktopWindowNumEvent
    {
        /// <summary>
        /// Count at the time of sending. A new count needs a new event.
        /// </summary>
        public readonly int number;

        public PDSReturnPrivateVirDesktopWindowNumEvent(int number)
        {
            this.number = number;
        }
    }
}
