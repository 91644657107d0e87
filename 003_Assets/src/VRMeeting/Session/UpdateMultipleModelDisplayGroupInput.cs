using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Request body to move a model of a room to a display group.
    /// </summary>
    [Serializable]
    public class UpdateMultipleModelDisplayGroupInput
    {
        public string roomToken;
        /// <summary>
        /// Both id and guid are sent to name the model in the room.
        /// </summary>
        public long id;
        public string guid;
        public string displayGroup;
    }
}
