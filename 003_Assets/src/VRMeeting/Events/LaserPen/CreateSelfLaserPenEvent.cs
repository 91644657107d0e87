/*
 * Names the hand for the self laser pen; omitting the argument selects Hand.RIGHT.
 */
namespace VRMeeting.Events.LaserPen
{
    public class CreateSelfLaserPenEvent
    {
        public readonly CommonComponent.Hand targetHand;

        public CreateSelfLaserPenEvent(CommonComponent.Hand targetHand = CommonComponent.Hand.RIGHT)
        {
            this.targetHand = targetHand;
        }
    }
}
