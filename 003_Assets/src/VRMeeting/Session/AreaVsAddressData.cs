using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// A server area of a room and the address of its server.
    /// </summary>
    [Serializable]
    public class AreaVsAddressData
    {
        public string area;
        /// <summary>
        /// The address that goes with area; FileRoomData.areaList carries these pairs.
        /// </summary>
        public string address;
    }
}
