using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Request body to add a bookmark of the web view for the signed-in user.
    /// </summary>
    [Serializable]
    public class AddUserBookMarkInputData
    {
        public string version;
        /// <summary>
        /// Field names become the JSON keys of the request body.
        /// </summary>
        public string category;
        public string title;
        public string url;
    }
}
