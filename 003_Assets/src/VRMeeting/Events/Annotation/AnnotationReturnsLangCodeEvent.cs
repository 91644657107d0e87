using VRPrototype.VoiceRecognition.Definitions;

namespace VRMeeting.Events.Annotation
{
    /// <summary>
    /// Carries a language code for annotation voice recognition.
    /// </summary>
    public class AnnotationReturnsLangCodeEvent
    {
        public readonly LanguageCode langCode;

        public AnnotationReturnsLangCodeEvent(LanguageCode inLangCode)
        {
            langCode = inLangCode;
        }
    }
}
