namespace VRMeeting.Events.Annotation
{
    /// <summary>
    /// Asks for the annotation lock state. It carries no data.
    /// </summary>
    public class AnnotationDisplayerQueryLockStateEvent
    {
        public AnnotationDisplayerQueryLockStateEvent()
        {
        }
    }
}
