/*
 * Carries the chosen laser pen color as an int index, readonly after construction.
 */
namespace VRMeeting.Events.LaserPen
{
    public class ChangeSelfLaserPenColorEvent
    {
        public readonly int colorIndex;

        public ChangeSelfLaserPenColorEvent(int colorIndex)
        {
            this.colorIndex = colorIndex;
        }
    }
}
