using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Request body to clear some kinds of content (e.g. "pptmoviepicpdf") of a content room.
    /// </summary>
    [Serializable]
    public class ClearSpecificContentRoomData
    {
        public string version;
        public string roomId;
        public string token;
        /// <summary>
        /// Several kinds go in one string, joined as in the example.
        /// </summary>
        public string contentTypes;
    }
}
