namespace VRMeeting.Events.Annotation
{
    public class CloseAnnotationEvent
    {
        /// <summary>
        /// Instance id of the annotation to close, which need not be the current one.
        /// </summary>
        public readonly int targetInstanceId;

        public CloseAnnotationEvent(int inTargetInstanceId)
        {
            targetInstanceId = inTargetInstanceId;
        }
    }
}
