/*
 * Marker event with no fields; listeners react to its type alone.
 */
namespace VRMeeting.Events
{
    public class ResetDraggableObjectEvent
    {
    }
}
