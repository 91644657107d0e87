using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Request body to get the web view bookmarks of the signed-in user in a category.
    /// </summary>
    [Serializable]
    public class RetrieveUserBookMarkInputData
    {
        /// <summary>
        /// The field names are the keys of the request, so keep their spelling.
        /// </summary>
        public string version;
        public string category;
    }
}
