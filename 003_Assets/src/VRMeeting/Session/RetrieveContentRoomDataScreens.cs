using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Request body to read the shared content data of one of the big screens of a room.
    /// </summary>
    [Serializable]
    public class RetrieveContentRoomDataScreens
    {
        public string roomId;
        public string token;
        /// <summary>
        /// Selects one big screen, like BigScreenData.screenIndex.
        /// </summary>
        public int screenIndex;
    }
}
