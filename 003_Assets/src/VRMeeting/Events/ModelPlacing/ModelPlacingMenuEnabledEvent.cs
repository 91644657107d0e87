/*
 * Carries the hand whose model placing menu was enabled, fixed at construction.
 */
namespace VRMeeting.Events.ModelPlacing
{
    public class ModelPlacingMenuEnabledEvent
    {
        public readonly CommonComponent.Hand handId;

        public ModelPlacingMenuEnabledEvent(CommonComponent.Hand handId)
        {
            this.handId = handId;
        }
    }
}
