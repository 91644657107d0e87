namespace VRMeeting.Events.Annotation
{
    public class UpdateAnnotationCloseBtnEvent
    {
        /// <summary>
        /// True to show the annotation close button, false to hide it.
        /// </summary>
        public readonly bool isShow;

        public UpdateAnnotationCloseBtnEvent(bool inIsShow)
        {
            isShow = inIsShow;
        }
    }
}
