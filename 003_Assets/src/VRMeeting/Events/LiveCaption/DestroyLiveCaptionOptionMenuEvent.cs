/*
 * Carries the hand whose live caption option menu is to be destroyed. No default is given, so it
 * must be passed.
 */
namespace VRMeeting.Events.LiveCaption
{
    public class DestroyLiveCaptionOptionMenuEvent
    {
        public readonly CommonComponent.Hand menuSelectedHand;

        public DestroyLiveCaptionOptionMenuEvent(CommonComponent.Hand menuSelectedHand)
        {
            this.menuSelectedHand = menuSelectedHand;
        }
    }
}
