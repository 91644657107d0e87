using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Request body to set the presenter and the web view owner of the big screen of a room.
    /// </summary>
    [Serializable]
    public class UpdateContentRoomPresenterData
    {
        public string roomId;
        public string token;
        public string version;
        public string presenterId;
        public string presenterName;
        /// <summary>
        /// Sent beside the presenter fields, so the web view owner and the presenter can be
        /// different users.
        /// </summary>
        public string webViewOwnerId;
        public string webViewOwnerName;
        public int screenIndex;
    }
}
