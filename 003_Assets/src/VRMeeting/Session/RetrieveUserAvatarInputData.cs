using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Request body to get the avatar data of an account.
    /// </summary>
    [Serializable]
    public class RetrieveUserAvatarInputData
    {
        /// <summary>
        /// Public field names are the serialized keys; renaming one changes the request body.
        /// </summary>
        public string TellemexId;
    }
}
