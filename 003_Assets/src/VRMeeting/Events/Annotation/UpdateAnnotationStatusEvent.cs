namespace VRMeeting.Events.Annotation
{
    /// <summary>
    /// Sets the status text of the annotation with instanceId.
    /// </summary>
    public class UpdateAnnotationStatusEvent
    {
        public readonly int instanceId;
        public readonly string statusString;

        public UpdateAnnotationStatusEvent(int inInstanceId, string inStatusString)
        {
            instanceId = inInstanceId;
            statusString = inStatusString;
        }
    }
}
