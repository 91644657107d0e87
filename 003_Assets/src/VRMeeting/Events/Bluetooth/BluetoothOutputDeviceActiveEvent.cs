namespace VRMeeting.Events.Bluetooth
{
    // The audio output went to or left a bluetooth device
    public class BluetoothOutputDeviceActiveEvent
    {
        /// <summary>
        /// true: output moved to a bluetooth device; false: it moved away.
        /// </summary>
        public readonly bool isActive;

        public BluetoothOutputDeviceActiveEvent(bool inIsActive)
        {
            isActive = inIsActive;
        }
    }
}
