using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Request body to set the state of the big screen of a room.
    /// </summary>
    [Serializable]
    public class UpdateContentRoomBigScreenData
    {
        public string roomId;
        public string token;
        public string version;
        /// <summary>
        /// Status is sent as a plain number; both ends must agree on its values.
        /// </summary>
        public int status;
    }
}
