using System.Collections.Generic;

namespace Braribex.Magnet.Apis
{
    /// <summary>
    /// Identifier for describing information for a device.
    /// </summary>
    public class DummyDeviceInfo
    {
        /// <summary>
        /// The indicator of whether the HMD is connected.
        /// </summary>
        public bool Connected { get; set; }

        /// <summary>
        /// Maps to <see cref="DeviceInfo.DisplayName"/>.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// The manufacturer name.
        /// </summary>
        public string ManufacturerName { get; set; } = string.Empty;

        /// <summary>
        /// The device serial number.
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// The device options.
        /// </summary>
        public Dictionary<string, string> Options { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Maps to <see cref="DeviceInfo.SubType"/>.
        /// </summary>
        public string SubType { get; set; }

        /// <summary>
        /// Maps to <see cref="DeviceInfo.DeviceType"/>.
        /// </summary>
        public DeviceType Type { get; set; }
    }
}
