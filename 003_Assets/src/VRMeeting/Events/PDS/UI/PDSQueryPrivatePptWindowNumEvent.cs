namespace VRMeeting.Events.PDS.UI
{
    /// <summary> Asks how many private ppt windows are open. </summary>
    public class PDSQueryPrivatePptWindowNumEvent
    {
        /// <summary>
        /// No data. The type alone asks for the private ppt count.
        /// </summary>
        public PDSQueryPrivatePptWindowNumEvent()
        {
        }
    }
}
