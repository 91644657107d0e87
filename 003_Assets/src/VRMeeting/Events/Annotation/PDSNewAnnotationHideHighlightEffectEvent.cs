namespace VRMeeting.Events.Annotation
{
    /// <summary>
    /// Asks to hide the highlight effect. It carries no data.
    /// </summary>
    public class PDSNewAnnotationHideHighlightEffectEvent
    {
        public PDSNewAnnotationHideHighlightEffectEvent()
        {
        }
    }
}
