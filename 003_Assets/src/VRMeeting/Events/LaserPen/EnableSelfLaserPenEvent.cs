/*
 * Carries the hand id whose self laser pen is enabled, readonly once set.
 */
namespace VRMeeting.Events.LaserPen
{
    public class EnableSelfLaserPenEvent
    {
        public readonly CommonComponent.Hand handId;

        public EnableSelfLaserPenEvent(CommonComponent.Hand handId)
        {
            this.handId = handId;
        }
    }
}
