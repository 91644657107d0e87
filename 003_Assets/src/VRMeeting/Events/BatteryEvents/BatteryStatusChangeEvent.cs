using UnityEngine;

namespace VRMeeting.Events.BatteryEvents
{
    /// <summary>
    /// Raised when the battery status (charging, discharging ...) of the device changes.
    /// </summary>
    public class BatteryStatusChangeEvent
    {
        /// <summary>
        /// UnityEngine.BatteryStatus, which includes Unknown when the platform cannot report the
        /// state.
        /// </summary>
        public readonly BatteryStatus batteryStatus;

        public BatteryStatusChangeEvent(BatteryStatus batteryStatus)
        {
            this.batteryStatus = batteryStatus;
        }
    }
}
