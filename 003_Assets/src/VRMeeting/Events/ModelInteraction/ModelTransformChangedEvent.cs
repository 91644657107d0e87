/*
 * Carries the string id of the model object whose transform changed, fixed at construction.
 */
namespace VRMeeting.Events.ModelInteraction
{
    public class ModelTransformChangedEvent
    {
        public readonly string modelObjectId;

        public ModelTransformChangedEvent(string modelObjectId)
        {
            this.modelObjectId = modelObjectId;
        }
    }
}
