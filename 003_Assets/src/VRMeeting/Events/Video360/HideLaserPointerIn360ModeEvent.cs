/*
 * Stands alone with no declared base class and no sender id, holding one readonly hide flag.
 */
namespace VRMeeting.Events.Video360
{
    public class HideLaserPointerIn360ModeEvent
    {
        public readonly bool isHide;

        public HideLaserPointerIn360ModeEvent(bool isHide)
        {
            this.isHide = isHide;
        }
    }
}
