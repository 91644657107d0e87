/*
 * Carries one readonly flag, isPlugOut, which tells which way the headset plug changed.
 */
namespace VRMeeting.Events.MobileNative
{
    public class MobileHeadsetPlugInOutEvent
    {
        public readonly bool isPlugOut;

        public MobileHeadsetPlugInOutEvent(bool isPlugOut)
        {
            this.isPlugOut = isPlugOut;
        }
    }
}
