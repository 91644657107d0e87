/*
 * Carries the hand id whose self laser pen is disabled, readonly once set.
 */
namespace VRMeeting.Events.LaserPen
{
    public class DisableSelfLaserPenEvent
    {
        public readonly CommonComponent.Hand handId;

        public DisableSelfLaserPenEvent(CommonComponent.Hand handId)
        {
            this.handId = handId;
        }
    }
}
