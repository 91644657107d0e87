/*
 * Pairs an open flag with a hand id, both readonly, so each event targets a single hand.
 */
namespace VRMeeting.Events.LaserPen
{
    public class TriggerSelfLaserPenEvent
    {
        public readonly bool open;
        public readonly CommonComponent.Hand handId;

        public TriggerSelfLaserPenEvent(bool open, CommonComponent.Hand handId)
        {
            this.open = open;
            this.handId = handId;
        }
    }
}
