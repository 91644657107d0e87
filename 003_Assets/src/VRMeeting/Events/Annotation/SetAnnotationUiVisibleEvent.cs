namespace VRMeeting.Events.Annotation
{
    public class SetAnnotationUiVisibleEvent
    {
        public readonly bool isVisible;
        /// <summary>
        /// Instance id of the annotation whose UI is shown or hidden.
        /// </summary>
        public readonly int instanceId;

        public SetAnnotationUiVisibleEvent(bool inIsVisible, int inInstanceId)
        {
            isVisible = inIsVisible;
            instanceId = inInstanceId;
        }
    }
}
