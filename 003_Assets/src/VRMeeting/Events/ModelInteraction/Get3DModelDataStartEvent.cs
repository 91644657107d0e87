/*
 * Marker event for the start of 3D model data retrieval; it carries no data.
 */
namespace VRMeeting.Events.ModelInteraction
{
    public class Get3DModelDataStartEvent
    {
        public Get3DModelDataStartEvent()
        { }
    }
}
