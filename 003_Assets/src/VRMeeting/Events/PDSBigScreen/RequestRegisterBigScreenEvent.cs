using VRMeeting.PDSBigScreen;

namespace VRMeeting.Events.PDSBigScreen
{
    /// <summary> The big screen device asks the big screens of the scene to register. </summary>
    public class RequestRegisterBigScreenEvent
    {
        /// <summary>
        /// The asking device, so the big screens know which device to register with.
        /// </summary>
        public readonly PDSBigScreenDevice requesterBigScreenDevice;

        public RequestRegisterBigScreenEvent(PDSBigScreenDevice requesterBigScreenDevice)
        {
            this.requesterBigScreenDevice = requesterBigScreenDevice;
        }
    }
}
