/*
 * Carries the hand whose model placing menu was disabled, fixed at construction.
 */
namespace VRMeeting.Events.ModelPlacing
{
    public class ModelPlacingMenuDisabledEvent
    {
        public readonly CommonComponent.Hand handId;

        public ModelPlacingMenuDisabledEvent(CommonComponent.Hand handId)
        {
            this.handId = handId;
        }
    }
}
