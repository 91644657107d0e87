using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Request body to change a music of the playlist of the signed-in user.
    /// </summary>
    [Serializable]
    public class UpdateUserPlaylistInputData
    {
        public string version;
        /// <summary>
        /// Id of the playlist entry to change; unlike bookmarks there is no order.
        /// </summary>
        public long id;
        public string title;
        public string url;
    }
}
