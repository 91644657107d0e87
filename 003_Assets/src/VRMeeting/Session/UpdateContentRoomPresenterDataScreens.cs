using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Request body to set the presenter of one of the big screens of a room.
    /// </summary>
    [Serializable]
    public class UpdateContentRoomPresenterDataScreens
    {
        public string roomId;
        public string token;
        public string version;
        public string presenterId;
        public string presenterName;
        /// <summary>
        /// Which big screen the presenter is set for, as an index among the room's screens.
        /// </summary>
        public int screenIndex;
    }
}
