using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Request body to set which display group (visible group) the meeting room shows.
    /// </summary>
    [Serializable]
    public class UpdateDisplayGroupOfMeetingRoomData
    {
        public string roomToken;
        /// <summary>
        /// The display group goes as a string; the room is named by token, not id.
        /// </summary>
        public string displayGroup;
    }
}
