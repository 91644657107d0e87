using VRPrototype.VoiceRecognition.Definitions;

namespace VRMeeting.Events.Annotation
{
    /// <summary>
    /// Asks to use the given language code for annotations.
    /// </summary>
    public class AnnotationSelectLanguageEvent
    {
        public readonly LanguageCode languageCode;

        public AnnotationSelectLanguageEvent(LanguageCode inLanguageCode)
        {
            languageCode = inLanguageCode;
        }
    }
}
