using System;

namespace VRMeeting.Altatro.VFB.DB
{
    // Answer of the space membership query.
    [Serializable]
    public class VfbUserIsSpaceMember
    {
        /// <summary>
        /// Stays false when the key is missing from the reply.
        /// </summary>
        public bool is_member;
    }
}
