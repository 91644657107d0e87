namespace VRMeeting.Events.Annotation
{
    /// <summary>
    /// Asks to start annotation recording. It carries no data.
    /// </summary>
    public class AnnotationStartRecordingEvent
    {
        public AnnotationStartRecordingEvent()
        {
        }
    }
}
