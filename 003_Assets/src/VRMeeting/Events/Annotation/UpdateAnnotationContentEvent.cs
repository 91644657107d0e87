namespace VRMeeting.Events.Annotation
{
    /// <summary>
    /// Updates the content of annotation instanceId to contentString.
    /// </summary>
    public class UpdateAnnotationContentEvent
    {
        public readonly int instanceId;
        public readonly string contentString;

        public UpdateAnnotationContentEvent(int inInstanceId, string inContentString)
        {
            instanceId = inInstanceId;
            contentString = inContentString;
        }
    }
}
