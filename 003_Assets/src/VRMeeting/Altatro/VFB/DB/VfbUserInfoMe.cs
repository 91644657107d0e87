using System;
using VRMeeting.Altatro.VFB.OMC;

namespace VRMeeting.Altatro.VFB.DB
{
    // Answer of the "user/me" query: the signed-in user's own record.
    [Serializable]
    public class VfbUserInfoMe
    {
        /// <summary>
        /// The name must match the json key, since JsonUtility binds by field name.
        /// </summary>
        public VfbOrgMember userinfos;
    }
}
