/*
 * Carries one LanguageCode, written with its full VRPrototype namespace path instead of a using
 * directive, fixed at construction.
 */
namespace VRMeeting.Events.SpeechToText
{
    public class LocalSpeechToTextSetLanguageEvent
    {
        public readonly VRPrototype.VoiceRecognition.Definitions.LanguageCode languageCode;
        
        public LocalSpeechToTextSetLanguageEvent(VRPrototype.VoiceRecognition.Definitions.LanguageCode languageCode)
        {
            this.languageCode = languageCode;
        }

    }
}
