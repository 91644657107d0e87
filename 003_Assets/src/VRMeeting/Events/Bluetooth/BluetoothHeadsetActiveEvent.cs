namespace VRMeeting.Events.Bluetooth
{
    // A bluetooth headset was connected or disconnected
    public class BluetoothHeadsetActiveEvent
    {
        /// <summary>
        /// true: a headset connected; false: it disconnected.
        /// </summary>
        public readonly bool isActive;

        public BluetoothHeadsetActiveEvent(bool inIsActive)
        {
            isActive = inIsActive;
        }
    }
}
