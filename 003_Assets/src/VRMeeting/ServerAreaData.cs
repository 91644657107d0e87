using System;

namespace VRMeeting
{
    // A server area (see MeetingRoomArea) and its name.
    [Serializable]
    public class ServerAreaData
    {
        /// <summary>
        /// Fields serialize by name, so renaming one changes its key.
        /// </summary>
        public string area;
        public string description;
    }
}
