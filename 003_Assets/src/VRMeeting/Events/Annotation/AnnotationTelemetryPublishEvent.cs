namespace VRMeeting.Events.Annotation
{
    /// <summary>
    /// Asks to publish annotation telemetry. It carries no data.
    /// </summary>
    public class AnnotationTelemetryPublishEvent
    {
        public AnnotationTelemetryPublishEvent()
        {
        }
    }
}
