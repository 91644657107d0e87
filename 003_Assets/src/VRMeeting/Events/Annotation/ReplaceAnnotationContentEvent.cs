namespace VRMeeting.Events.Annotation
{
    /// <summary>
    /// Sets the whole content of annotation instanceId to contentString, unlike append.
    /// </summary>
    public class ReplaceAnnotationContentEvent
    {
        public readonly int instanceId;
        public readonly string contentString;

        public ReplaceAnnotationContentEvent(int inInstanceId, string inContentString)
        {
            instanceId = inInstanceId;
            contentString = inContentString;
        }
    }
}
