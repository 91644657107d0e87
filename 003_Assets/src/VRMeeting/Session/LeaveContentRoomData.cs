using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Request body to tell the backend the user left the meeting room.
    /// </summary>
    [Serializable]
    public class LeaveContentRoomData
    {
        /// <summary>
        /// The room is named by token and sent with the client version.
        /// </summary>
        public string token;
        public string version;
    }
}
