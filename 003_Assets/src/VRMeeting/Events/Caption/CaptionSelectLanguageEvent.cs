/*
 * Bundles a speaking language code and a caption language code, so both choices travel in a single
 * event. Each value is readonly after construction.
 */
namespace VRMeeting.Events.Caption
{
    public class CaptionSelectLanguageEvent
    {
        public readonly SpeakingLanguageCode speakingLanguageCode;
        public readonly CaptionLanguageCode captionLanguageCode;

        public CaptionSelectLanguageEvent(SpeakingLanguageCode speakingLanguageCode, CaptionLanguageCode captionLanguageCode)
        {
            this.speakingLanguageCode = speakingLanguageCode;
            this.captionLanguageCode = captionLanguageCode;
        }
    }
}
