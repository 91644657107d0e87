using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Request body to change a web view bookmark of the signed-in user.
    /// </summary>
    [Serializable]
    public class UpdateUserBookMarkInputData
    {
        public string version;
        public long id;
        /// <summary>
        /// Position of the bookmark in the user's list.
        /// </summary>
        public int order;
        public string title;
        public string url;
    }
}
