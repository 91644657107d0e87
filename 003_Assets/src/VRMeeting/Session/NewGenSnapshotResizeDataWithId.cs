using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Request body to download the snapshot of an avatar; resize 0 keeps the size.
    /// </summary>
    [Serializable]
    public class NewGenSnapshotResizeDataWithId
    {
        public long id;
        /// <summary>
        /// The target size; the avatar is chosen by id here, not by key or account.
        /// </summary>
        public int resize;
    }
}
