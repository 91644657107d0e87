using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Request body to get the private special rooms of the signed-in user.
    /// </summary>
    [Serializable]
    public class RetrieveSpecialRoomsInputData
    {
        /// <summary>
        /// Only the version is sent; the request is for the signed-in user.
        /// </summary>
        public string version;
    }
}
