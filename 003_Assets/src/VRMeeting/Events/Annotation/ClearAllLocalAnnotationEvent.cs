namespace VRMeeting.Events.Annotation
{
    /// <summary>
    /// Asks to clear every local annotation. It carries no data.
    /// </summary>
    public class ClearAllLocalAnnotationEvent
    {
        public ClearAllLocalAnnotationEvent()
        {
        }
    }
}
