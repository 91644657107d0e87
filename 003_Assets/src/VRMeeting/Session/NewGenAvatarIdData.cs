using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Request body that names one avatar of the signed-in user.
    /// </summary>
    [Serializable]
    public class NewGenAvatarIdData
    {
        /// <summary>
        /// A long avatar id, the same type the other NewGen request bodies use.
        /// </summary>
        public long id;
    }
}
