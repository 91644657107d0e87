/*
 * Carries one readonly isOn flag for the mobile Bluetooth headset state.
 */
namespace VRMeeting.Events.MobileNative
{
    public class MobileBluetoothHeadsetEvent
    {
        public readonly bool isOn;

        public MobileBluetoothHeadsetEvent(bool isOn)
        {
            this.isOn = isOn;
        }
    }
}
