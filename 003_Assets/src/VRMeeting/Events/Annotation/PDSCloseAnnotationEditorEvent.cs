namespace VRMeeting.Events.Annotation
{
    /// <summary>
    /// Asks to close the annotation editor. It carries no data.
    /// </summary>
    public class PDSCloseAnnotationEditorEvent
    {
        public PDSCloseAnnotationEditorEvent()
        {
        }
    }
}
