using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Request body to write the 3D drawing data of a meeting room; the line id names the stroke.
    /// </summary>
    [Serializable]
    public class UpdateContentRoomDataWithLineId
    {
        public string roomId;
        public string token;
        public string version;
        public string data;
        /// <summary>
        /// Names the stroke the data belongs to, so strokes can be told apart.
        /// </summary>
        public string lineId;
    }
}
