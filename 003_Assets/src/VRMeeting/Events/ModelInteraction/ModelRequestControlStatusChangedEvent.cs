/*
 * Carries the long id of the model whose request-control status changed, readonly once set.
 */
namespace VRMeeting.Events.ModelInteraction
{
    public class ModelRequestControlStatusChangedEvent
    {
        public readonly long modelId;

        public ModelRequestControlStatusChangedEvent(long inModelId)
        {
            this.modelId = inModelId;
        }
    }
}
