/*
 * Keeps a battery view hidden, since enabling the object switches it straight off again; both
 * event handlers redraw the view from the device's current battery level and charging state.
 */
using UnityEngine;
using VRMeeting.Events.BatteryEvents;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Battery level controller.
    /// </summary>
    public class BatteryStatusMenuController : MonoBehaviour 
    {
        [SerializeField] BatteryStatusMenuView batteryStatusMenuView;

        private void OnEnable()
        {
            gameObject.SetActive(false);
        }

        private void OnDisable()
        {
        }

        private void OnBatteryLevelChange(BatteryLevelChangeEvent eventArg)
        {
            UpdateBatteryStatusView();
        }

        private void OnBatteryStatusChange(BatteryStatusChangeEvent eventArg)
        {
            UpdateBatteryStatusView();
        }

        private void UpdateBatteryStatusView()
        {
            // Only BatteryStatus.Charging counts as charging; Full, Discharging and NotCharging
            // all show as not charging.
            batteryStatusMenuView.SetBatteryStatus(SystemInfo.batteryLevel, SystemInfo.batteryStatus == BatteryStatus.Charging);
        }
    }
}
