using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Request body to join a meeting room by its room token and password (part code).
    /// </summary>
    [Serializable]
    public class EnterContentRoomByTokenData
    {
        /// <summary>
        /// The token form of EnterContentRoomData, which sends roomId instead.
        /// </summary>
        public string roomToken;
        public string password;
    }
}
