/*
 * Marker event for a change in model status; it carries no data.
 */
namespace VRMeeting.Events.ModelInteraction
{
    public class ModelStatusChangedEvent
    {
        public ModelStatusChangedEvent()
        { }
    }
}
