/*
 * Marker event for destroying the self laser pen; it carries no data.
 */
namespace VRMeeting.Events.LaserPen
{
    public class DestroySelfLaserPenEvent
    {
        public DestroySelfLaserPenEvent() { }
    }
}
