/*
 * Reports that another player's caption language changed. It pairs that player's uid with the
 * language as a plain int, and both are fixed at construction.
 */
namespace VRMeeting.Events.Caption
{
    public class CaptionOtherPlayerCaptionLanguageUpdateEvent
    {
        public readonly string uid;
        public readonly int captionLanguage;

        public CaptionOtherPlayerCaptionLanguageUpdateEvent(string uid, int captionLanguage)
        {
            this.uid = uid;
            this.captionLanguage = captionLanguage;
        }
    }
}
