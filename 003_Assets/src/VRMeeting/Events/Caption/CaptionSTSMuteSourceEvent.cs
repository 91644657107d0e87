/*
 * Carries one readonly flag, isMuteSource, which is set when the event is built.
 */
namespace VRMeeting.Events.Caption
{
    public class CaptionSTSMuteSourceEvent
    {
        public readonly bool isMuteSource;

        public CaptionSTSMuteSourceEvent(bool isMuteSource)
        {
            this.isMuteSource = isMuteSource;
        }
    }
}
