using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Request body to read (or write, with id and data) the shared content data of a meeting room.
    /// </summary>
    [Serializable]
    public class RetrieveContentRoomData
    {
        public string roomId;
        public string token;
        /// <summary>
        /// Leave id and data at their defaults for a read; set both to write.
        /// </summary>
        public long id;
        public string data;
    }
}
