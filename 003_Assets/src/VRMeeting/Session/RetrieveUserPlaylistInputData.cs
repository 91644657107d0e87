using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Request body to get the playlist of the signed-in user in a category.
    /// </summary>
    [Serializable]
    public class RetrieveUserPlaylistInputData
    {
        /// <summary>
        /// The field names are the keys of the request, so keep their spelling.
        /// </summary>
        public string version;
        public string category;
    }
}
