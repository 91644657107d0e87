/*
 * Reports whether another player, identified by uid, has captions started. Both values are
 * readonly and set once in the constructor.
 */
namespace VRMeeting.Events.Caption
{
    public class CaptionOtherPlayerIsCaptionStartedUpdateEvent
    {
        public readonly string uid;
        public readonly bool isCaptionStarted;

        public CaptionOtherPlayerIsCaptionStartedUpdateEvent(string uid, bool isCaptionStarted)
        {
            this.uid = uid;
            this.isCaptionStarted = isCaptionStarted;
        }
    }
}
