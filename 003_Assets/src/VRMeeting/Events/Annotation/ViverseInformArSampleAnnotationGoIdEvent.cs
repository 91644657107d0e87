namespace VRMeeting.Events.Annotation
{
    /// <summary>
    /// Carries goId of the AR sample annotation and holds no other data.
    /// </summary>
    public class ViverseInformArSampleAnnotationGoIdEvent
    {
        public readonly int goId;

        public ViverseInformArSampleAnnotationGoIdEvent(int inGoId)
        {
            goId = inGoId;
        }
    }
}
