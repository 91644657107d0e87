namespace VRMeeting.Events.Annotation
{
    /// <summary>
    /// Asks to release the current annotation. It carries no data.
    /// </summary>
    public class ReleaseCurrentAnnotationEvent
    {
        public ReleaseCurrentAnnotationEvent()
        {
        }
    }
}
