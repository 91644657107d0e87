namespace VRMeeting.Events.PDS.UI
{
    /// <summary> Asks how many private pdf windows are open. </summary>
    public class PDSQueryPrivatePdfWindowNumEvent
    {
        /// <summary>
        /// No data. The type alone asks for the private pdf count.
        /// </summary>
        public PDSQueryPrivatePdfWindowNumEvent()
        {
        }
    }
}
