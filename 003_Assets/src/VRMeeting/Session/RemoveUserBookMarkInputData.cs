using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Request body to remove a web view bookmark of the signed-in user.
    /// </summary>
    [Serializable]
    public class RemoveUserBookMarkInputData
    {
        public string version;
        /// <summary>
        /// Has the same long type as BookmarkInfoData.id in the list answer.
        /// </summary>
        public long id;
    }
}
