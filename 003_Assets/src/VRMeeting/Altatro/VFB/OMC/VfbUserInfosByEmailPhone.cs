using System;

namespace VRMeeting.Altatro.VFB.OMC
{
    // Answer of the user query by phone number.
    [Serializable]
    public class VfbUserInfosByEmailPhone
    {
        /// <summary>
        /// Same shape as the by-email answer: a single member record under userinfos.
        /// </summary>
        public VfbOrgMember userinfos;
    }
}
