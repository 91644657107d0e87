using VRMeeting.PDS.Tool.Annotation;

namespace VRMeeting.Events.PDS.UI
{
    /// <summary> Opens the editor of an annotation. </summary>
    public class PDSOpenAnnotationEditorEvent
    {
        /// <summary>
        /// Menu controller of the annotation to edit. It is kept as given and never reassigned.
        /// </summary>
        public readonly PDSNewAnnotationMenuController annotation;

        public PDSOpenAnnotationEditorEvent(PDSNewAnnotationMenuController annotation)
        {
            this.annotation = annotation;
        }
    }
}
