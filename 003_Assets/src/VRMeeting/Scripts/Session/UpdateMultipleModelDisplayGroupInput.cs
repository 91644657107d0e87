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
        public string id;
        public string guid;
        public int displayGroup;
    }
}
