/*
 * Marker event for the end of 3D model data retrieval; it carries no data.
 */
namespace VRMeeting.Events.ModelInteraction
{
    public class Get3DModelDataEndEvent
    {
        public Get3DModelDataEndEvent()
        { }
    }
}
