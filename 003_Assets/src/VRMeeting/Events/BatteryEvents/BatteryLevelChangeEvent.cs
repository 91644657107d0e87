namespace VRMeeting.Events.BatteryEvents
{
    /// <summary>
    /// Raised when the battery level of the device changes.
    /// </summary>
    public class BatteryLevelChangeEvent
    {
        /// <summary>
        /// The new level as passed by the raiser; this class does not clamp it.
        /// </summary>
        public readonly float batteryLevel;

        public BatteryLevelChangeEvent(float batteryLevel)
        {
            this.batteryLevel = batteryLevel;
        }
    }
}
