/*
 * Carries the language code that the next assistant reply should be translated into.
 */
namespace VRMeeting.MWC.ChatUI
{
    public class InformNextReturnContentNeedsTranslateEvent
    {
        public readonly string langCode;
        public InformNextReturnContentNeedsTranslateEvent(string langCode)
        {
            this.langCode = langCode;
        }
    }
}
