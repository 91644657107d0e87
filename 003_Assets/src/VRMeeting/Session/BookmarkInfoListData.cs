using System;
using System.Collections.Generic;

namespace VRMeeting.Session
{
    /// <summary>
    /// Response of the bookmark list request.
    /// </summary>
    [Serializable]
    public class BookmarkInfoListData
    {
        /// <summary>
        /// Initialized empty so a new instance never starts with a null list.
        /// </summary>
        public List<BookmarkInfoData> bookmarks = new List<BookmarkInfoData>();
    }
}
