using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Request body to save the custom (settings) data of an avatar.
    /// </summary>
    [Serializable]
    public class NewGenAvatarCustomData
    {
        public long id;
        /// <summary>
        /// The settings go as one string, stored against the avatar id.
        /// </summary>
        public string customData;
    }
}
