using System;

namespace VRMeeting.Altatro.VFB.OMC
{
    // Answer of the user query by email.
    [Serializable]
    public class VfbUserInfosByEmail
    {
        /// <summary>
        /// A single member record, not a list, despite the plural key name.
        /// </summary>
        public VfbOrgMember userinfos;
    }
}
