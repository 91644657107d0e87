using VRMeeting.PDSBigScreen;

namespace VRMeeting.Events.PDSBigScreen
{
    /// <summary> The big screen device of the room is active. </summary>
    public class RegisterBigScreenDeviceEvent
    {
        /// <summary>
        /// The device that became active, stored as passed with no null check.
        /// </summary>
        public readonly PDSBigScreenDevice activeBigScreenDevice;

        public RegisterBigScreenDeviceEvent(PDSBigScreenDevice activeBigScreenDevice)
        {
            this.activeBigScreenDevice = activeBigScreenDevice;
        }
    }
}
