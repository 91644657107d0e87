/*
 * Carries a single CaptionLanguageCode for the new caption language, readonly once the event is
 * constructed.
 */
namespace VRMeeting.Events.Caption
{
    public class ChangeCaptionLanguageEvent
    {
        public readonly CaptionLanguageCode captionLanguageCode;

        public ChangeCaptionLanguageEvent(CaptionLanguageCode captionLanguageCode)
        {
            this.captionLanguageCode = captionLanguageCode;
        }
    }
}
