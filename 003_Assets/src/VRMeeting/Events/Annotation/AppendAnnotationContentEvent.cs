namespace VRMeeting.Events.Annotation
{
    public class AppendAnnotationContentEvent
    {
        /// <summary>
        /// Instance id of the annotation whose content grows by contentString.
        /// </summary>
        public readonly int instanceId;
        public readonly string contentString;

        public AppendAnnotationContentEvent(int inInstanceId, string inContentString)
        {
            instanceId = inInstanceId;
            contentString = inContentString;
        }
    }
}
