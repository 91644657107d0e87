using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Request body to write the shared content data of one of the screens of a meeting room.
    /// </summary>
    [Serializable]
    public class UpdateContentRoomDataScreens
    {
        public string roomId;
        public string token;
        public string version;
        public string data;
        /// <summary>
        /// Index of the screen whose content this data is for.
        /// </summary>
        public int screenIndex;
    }
}
