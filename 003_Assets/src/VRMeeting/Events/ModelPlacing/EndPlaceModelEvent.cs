/*
 * Carries the hand that ends model placing, readonly once set.
 */
namespace VRMeeting.Events.ModelPlacing
{
    public class EndPlaceModelEvent
    {
        public readonly CommonComponent.Hand handId;

        public EndPlaceModelEvent(CommonComponent.Hand handId)
        {
            this.handId = handId;
        }
    }
}
