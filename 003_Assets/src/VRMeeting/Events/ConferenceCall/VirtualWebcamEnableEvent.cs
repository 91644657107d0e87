namespace VRMeeting.Events.ConferenceCall
{
    /// <summary>
    /// The virtual webcam (the app's view sent to the conference call as a camera) was turned on or off
    /// </summary>
    public class VirtualWebcamEnableEvent
    {
        /// <summary>
        /// true when the virtual webcam was turned on, false when it was turned off.
        /// </summary>
        public readonly bool isEnable;

        public VirtualWebcamEnableEvent(bool isEnable)
        {
            this.isEnable = isEnable;
        }
    }
}
