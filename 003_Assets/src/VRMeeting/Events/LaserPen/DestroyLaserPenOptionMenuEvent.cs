/*
 * Carries the hand whose laser pen option menu is to be destroyed. It has no default, so the hand
 * must always be passed.
 */
namespace VRMeeting.Events.LaserPen
{
    public class DestroyLaserPenOptionMenuEvent
    {
        public readonly CommonComponent.Hand menuSelectedHand;

        public DestroyLaserPenOptionMenuEvent(CommonComponent.Hand menuSelectedHand)
        {
            this.menuSelectedHand = menuSelectedHand;
        }
    }
}
