namespace VRMeeting.Events.Annotation
{
    /// <summary>
    /// Asks for the language code for the option menu. It carries no data.
    /// </summary>
    public class PDSAnnotationOptionMenuRetrieveLangCodeEvent
    {
        public PDSAnnotationOptionMenuRetrieveLangCodeEvent()
        {
        }
    }
}
