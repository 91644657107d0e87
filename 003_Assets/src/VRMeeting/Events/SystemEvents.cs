/*
 * Event payloads for device status: battery level with charging and low flags, Bluetooth devices
 * connecting, disconnecting and being switched on or off, and Wi-Fi being switched, gaining or
 * losing internet, changing signal strength and joining or leaving an SSID. Each takes its values
 * in the constructor and holds them readonly.
 */
using UnityEngine;
using VRMeeting.PDS.UI;

namespace VRMeeting.Events
{
    /// <summary>
    /// Battery, Bluetooth and Wi-Fi
    /// </summary>
    public class BatteryLevelChangedEvent
    {
        /// <summary>
        /// level is stored as passed; the constructor neither scales nor clamps it.
        /// </summary>
        public readonly float level;
        public readonly bool isCharging;
        public readonly bool isLow;

        public BatteryLevelChangedEvent(float level, bool isCharging, bool isLow)
        {
            this.level = level;
            this.isCharging = isCharging;
            this.isLow = isLow;
        }
    }
    /// <summary>
    /// Bluetooth connect and disconnect events both carry only the device name, so listeners can
    /// pair them only by that string.
    /// </summary>
    public class BluetoothDeviceConnectedEvent
    {
        public readonly string name;

        public BluetoothDeviceConnectedEvent(string name)
        {
            this.name = name;
        }
    }
    public class BluetoothDeviceDisconnectedEvent
    {
        public readonly string name;

        public BluetoothDeviceDisconnectedEvent(string name)
        {
            this.name = name;
        }
    }
    public class BluetoothEnableChangedEvent
    {
        public readonly bool isEnable;

        public BluetoothEnableChangedEvent(bool isEnable)
        {
            this.isEnable = isEnable;
        }
    }
    public class WifiEnableChangedEvent
    {
        public readonly bool isEnable;

        public WifiEnableChangedEvent(bool isEnable)
        {
            this.isEnable = isEnable;
        }
    }
    public class WifiInternetConnectedEvent
    {
        public readonly string name;

        public WifiInternetConnectedEvent(string name)
        {
            this.name = name;
        }
    }
    /// <summary>
    /// Unlike WifiInternetConnectedEvent, this carries no name.
    /// </summary>
    public class WifiInternetDisconnectedEvent
    {

    }
    /// <summary>
    /// val is stored as given to the constructor, with no range check.
    /// </summary>
    public class WifiRSSIChangedEvent
    {
        public readonly int val;

        public WifiRSSIChangedEvent(int val)
        {
            this.val = val;
        }
    }
    public class WifiSSIDConnectedEvent
    {
        public readonly string name;

        public WifiSSIDConnectedEvent(string name)
        {
            this.name = name;
        }
    }
    public class WifiSSIDDisconnectedEvent
    {
    }
}
