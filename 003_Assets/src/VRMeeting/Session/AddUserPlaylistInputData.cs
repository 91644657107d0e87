using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Request body to add a music to the playlist of the signed-in user.
    /// </summary>
    [Serializable]
    public class AddUserPlaylistInputData
    {
        public string version;
        public string playListType;
        public string category;
        public string title;
        /// <summary>
        /// Field names, including the casing of youtubeVId, become the request's JSON keys.
        /// </summary>
        public string youtubeVId;
        public string url;
    }
}
