using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Request body to join a meeting room by its room ID and password.
    /// </summary>
    [Serializable]
    public class EnterContentRoomData
    {
        /// <summary>
        /// This is the room ID, not the token that EnterContentRoomByTokenData sends.
        /// </summary>
        public string roomId;
        public string password;
    }
}
