/*
 * Carries a single SpeakingLanguageCode for the new speaking language, readonly once the event is
 * constructed.
 */
namespace VRMeeting.Events.Caption
{
    public class ChangeSpeakingLanguageEvent
    {
        public readonly SpeakingLanguageCode speakingLanguageCode;

        public ChangeSpeakingLanguageEvent(SpeakingLanguageCode speakingLanguageCode)
        {
            this.speakingLanguageCode = speakingLanguageCode;
        }
    }
}
