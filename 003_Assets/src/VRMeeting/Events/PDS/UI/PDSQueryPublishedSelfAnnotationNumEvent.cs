namespace VRMeeting.Events.PDS.UI
{
    /// <summary> Asks how many annotations I published. </summary>
    public class PDSQueryPublishedSelfAnnotationNumEvent
    {
        /// <summary>
        /// No data. The type alone asks for my published annotation count.
        /// </summary>
        public PDSQueryPublishedSelfAnnotationNumEvent()
        {
        }
    }
}
