namespace VRMeeting.Events.Annotation
{
    /// <summary>
    /// Marks the final step of annotation recording. It carries no data.
    /// </summary>
    public class PDSAnnotationRecordingFinalEvent
    {
        public PDSAnnotationRecordingFinalEvent()
        {
        }
    }
}
