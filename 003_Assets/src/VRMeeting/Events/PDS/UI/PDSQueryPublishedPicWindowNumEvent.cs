namespace VRMeeting.Events.PDS.UI
{
    /// <summary> Asks how many published picture windows are open. </summary>
    public class PDSQueryPublishedPicWindowNumEvent
    {
        /// <summary>
        /// No data. The type alone asks for the published picture count.
        /// </summary>
        public PDSQueryPublishedPicWindowNumEvent()
        {
        }
    }
}
