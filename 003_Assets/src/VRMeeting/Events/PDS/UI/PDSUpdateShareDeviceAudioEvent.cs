namespace VRMeeting.Events.PDS.UI
{
    /// <summary> Sharing of the device audio was turned on or off. </summary>
    public class PDSUpdateShareDeviceAudioEvent
    {
        /// <summary>
        /// True turns device audio sharing on, and false turns it off.
        /// </summary>
        public readonly bool isEnable;

        public PDSUpdateShareDeviceAudioEvent(bool isEnable)
        {
            this.isEnable = isEnable;
        }
    }
}
