namespace VRMeeting.Events.Annotation
{
    /// <summary>
    /// Asks to show the highlight effect. It carries no data.
    /// </summary>
    public class PDSNewAnnotationShowHighlightEffectEvent
    {
        public PDSNewAnnotationShowHighlightEffectEvent()
        {
        }
    }
}
