/*
 * Marker event for closing the minimap; it carries no data.
 */
namespace VRMeeting.Events.Minimap
{
    public class CloseMinimapEvent
    {
        public CloseMinimapEvent()
        {
        }
    }
}
