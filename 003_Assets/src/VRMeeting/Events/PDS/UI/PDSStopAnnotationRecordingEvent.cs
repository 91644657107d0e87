namespace VRMeeting.Events.PDS.UI
{
    /// <summary> Stops recording an annotation. </summary>
    public class PDSStopAnnotationRecordingEvent
    {
        /// <summary>
        /// No fields, so it names neither a hand nor an annotation.
        /// </summary>
        public PDSStopAnnotationRecordingEvent()
        {
        }
    }
}
