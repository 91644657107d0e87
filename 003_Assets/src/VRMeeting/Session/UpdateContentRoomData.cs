using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Request body to write the shared content data of a meeting room.
    /// </summary>
    [Serializable]
    public class UpdateContentRoomData
    {
        public string roomId;
        public string token;
        /// <summary>
        /// Data goes as one string; any json inside it is sent as text.
        /// </summary>
        public string data;
    }
}
