using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// One web bookmark of the user as the server returns it.
    /// </summary>
    [Serializable]
    public class BookmarkInfoData
    {
        /// <summary>
        /// This id has the same long type that RemoveUserBookMarkInputData sends.
        /// </summary>
        public long id;
        public int order;
        public string url;
        public string title;
    }
}
