using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Request body to set the state of one of the big screens of a room.
    /// </summary>
    [Serializable]
    public class UpdateContentRoomBigScreenDataScreens
    {
        public string roomId;
        public string token;
        public string version;
        public int status;
        /// <summary>
        /// Index of the big screen this status is for, among the room's screens.
        /// </summary>
        public int screenIndex;
    }
}
