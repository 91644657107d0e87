namespace VRMeeting.Events.Annotation
{
    /// <summary>
    /// Asks to show an annotation with no content. It carries no data.
    /// </summary>
    public class ShowEmptyAnnotationEvent
    {
        public ShowEmptyAnnotationEvent()
        {
        }
    }
}
