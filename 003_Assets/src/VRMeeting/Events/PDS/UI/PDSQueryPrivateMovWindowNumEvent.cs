namespace VRMeeting.Events.PDS.UI
{
    /// <summary> Asks how many private movie windows are open. </summary>
    public class PDSQueryPrivateMovWindowNumEvent
    {
        /// <summary>
        /// No data. The type alone asks for the private movie count.
        /// </summary>
        public PDSQueryPrivateMovWindowNumEvent()
        {
        }
    }
}
