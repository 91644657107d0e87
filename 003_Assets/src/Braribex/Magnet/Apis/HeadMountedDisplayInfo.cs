/*
 * Plain description of a head-mounted display: its connection state, identity, manufacturer and
 * serial number. Manufacturer and options start as an empty string and an empty map rather than
 * null.
 */
using System.Collections.Generic;

namespace Braribex.Magnet.Apis
{
    public class HeadMountedDisplayInfo
    {
        public bool Connected { get; set; }

        public string Id { get; set; }

        public string DisplayName { get; set; }

        public string ManufacturerName { get; set; } = string.Empty;

        public Dictionary<string, string> Options { get; set; } = new Dictionary<string, string>();

        public string SerialNumber { get; set; }

        public HeadMountedDisplayType Type { get; set; }
    }
}
