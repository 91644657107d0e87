namespace VRMeeting.Events.Annotation
{
    /// <summary>
    /// Asks to stop annotation recording. It carries no data.
    /// </summary>
    public class AnnotationStopRecordingEvent
    {
        public AnnotationStopRecordingEvent()
        {
        }
    }
}
