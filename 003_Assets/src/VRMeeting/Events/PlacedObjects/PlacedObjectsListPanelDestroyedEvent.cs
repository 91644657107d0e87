/*
 * Holds no fields, so the type itself is the entire message.
 */
namespace VRMeeting.Events.PlacedObjects
{
    public class PlacedObjectsListPanelDestroyedEvent
    {
        public PlacedObjectsListPanelDestroyedEvent() { }
    }
}
