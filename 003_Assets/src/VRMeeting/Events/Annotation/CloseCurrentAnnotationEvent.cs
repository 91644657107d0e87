namespace VRMeeting.Events.Annotation
{
    /// <summary>
    /// Closes the current annotation. Unlike CloseAnnotationEvent, it takes no id.
    /// </summary>
    public class CloseCurrentAnnotationEvent
    {
        public CloseCurrentAnnotationEvent()
        {
        }
    }
}
