/*
 * Carries the new communication device type as an int. The constructor's value replaces the
 * field's -1 initializer.
 */
namespace VRMeeting.Events.MobileNative
{
    public class MobileCommunicationDeviceChangeEvent
    {
        public readonly int deviceType = -1;

        public MobileCommunicationDeviceChangeEvent(int deviceType)
        {
            this.deviceType = deviceType;
        }
    }
}
