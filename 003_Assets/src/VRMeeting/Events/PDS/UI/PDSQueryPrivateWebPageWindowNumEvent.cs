namespace VRMeeting.Events.PDS.UI
{
    /// <summary> Asks how many private web page windows are open. </summary>
    public class PDSQueryPrivateWebPageWindowNumEvent
    {
        /// <summary>
        /// No data. The type alone asks for the private web page count.
        /// </summary>
        public PDSQueryPrivateWebPageWindowNumEvent()
        {
        }
    }
}
