using System;
using System.Collections.Generic;

namespace VRMeeting.Altatro.VFB.OMC
{
    // One member as the OMC server returns it, with the orgs the account belongs to.
    [Serializable]
    public class VfbUserInfo
    {
        public string acc_id;
        public string name;
        public string email;
        public string job_title;
        /// <summary>
        /// Starts empty, so an account without orgs gives an empty list rather than null.
        /// </summary>
        public List<VfbOrgInfoBasic> org = new List<VfbOrgInfoBasic>();
    }
}
