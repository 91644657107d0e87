using System;

namespace VRMeeting.Data
{
    // One track of the lo-fi playlist as the server returns it.
    [Serializable]
    public class PlaylistInfoData
    {
        public long id;
        public string title;
        public string url;
        public string playListType;
        /// <summary>
        /// Kept as the raw number the server sends; convert it before showing it as a time.
        /// </summary>
        public long createdTime;
    }
}
