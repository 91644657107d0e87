namespace VRMeeting.Events.PDS.UI
{
    /// <summary> How many panels are open. </summary>
    public class PDSReturnPanelNumEvent
    {
        /// <summary>
        /// Capitalised, unlike the number field of the other count events. It is set once.
        /// </summary>
        public readonly int Number;

        public PDSReturnPanelNumEvent(int number)
        {
            this.Number = number;
        }
    }
}
