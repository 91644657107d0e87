/*
 * Carries the floor index picked in the minimap dropdown as an int.
 */
namespace VRMeeting.Events.Minimap
{
    public class FloorDropDownSelectedEvent
    {
        public readonly int FloorIndex;

        public FloorDropDownSelectedEvent(int floorIndex)
        {
            FloorIndex = floorIndex;
        }
    }
}
