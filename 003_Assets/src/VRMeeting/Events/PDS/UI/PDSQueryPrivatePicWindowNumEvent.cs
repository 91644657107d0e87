namespace VRMeeting.Events.PDS.UI
{
    /// <summary> Asks how many private picture windows are open. </summary>
    public class PDSQueryPrivatePicWindowNumEvent
    {
        /// <summary>
        /// No data. The type alone asks for the private picture count.
        /// </summary>
        public PDSQueryPrivatePicWindowNumEvent()
        {
        }
    }
}
