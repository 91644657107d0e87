using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Request body to clear some kinds of content of one screen of a content room.
    /// </summary>
    [Serializable]
    public class ClearSpecificContentRoomDataWithScreenIndex
    {
        public string version;
        public string roomId;
        public string token;
        public string contentTypes;
        /// <summary>
        /// Limits the clear to this screen; otherwise the same as ClearSpecificContentRoomData.
        /// </summary>
        public int screenIndex;
    }
}
