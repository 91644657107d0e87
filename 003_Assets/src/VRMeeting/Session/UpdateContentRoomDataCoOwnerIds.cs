using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// One content of a meeting room with its co-owners (comma separated ids); data is the content state json.
    /// </summary>
    [Serializable]
    public class UpdateContentRoomDataCoOwnerIds
    {
        public long id;
        public string data;
        /// <summary>
        /// Comma separated ids in one string, not an array; split them before use.
        /// </summary>
        public string coOwnerIds;
    }
}
