namespace VRMeeting.Events.Annotation
{
    /// <summary>
    /// Carries the annotation device lock state: true when locked.
    /// </summary>
    public class AnnotationDeviceReturnLockStateEvent
    {
        public readonly bool isLock;

        public AnnotationDeviceReturnLockStateEvent(bool inIsLock)
        {
            isLock = inIsLock;
        }
    }
}
