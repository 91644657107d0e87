/*
 * Carries no data; only its type distinguishes this message from others.
 */
namespace VRMeeting.Events.PlacedObjects
{
    public class DestroyPlacedObjectsListPanelEvent
    {
        public DestroyPlacedObjectsListPanelEvent() { }
    }
}
