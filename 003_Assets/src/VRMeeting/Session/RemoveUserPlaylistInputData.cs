using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Request body to remove a music from the playlist of the signed-in user.
    /// </summary>
    [Serializable]
    public class RemoveUserPlaylistInputData
    {
        public string version;
        /// <summary>
        /// The entry is removed by id, not by title or url.
        /// </summary>
        public long id;
    }
}
