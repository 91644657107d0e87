using System;
using System.Collections.Generic;

namespace VRMeeting.Altatro.VFB.OMC
{
    // Id, name and image url of an org.
    [Serializable]
    public class VfbOrgInfoBasic
    {
        /// <summary>
        /// Also serves as the item id in the select org list.
        /// </summary>
        public string org_id;
        public string name;
        public string image;
        // The user's roles in the org, when the org comes with a user record.
        public List<string> roles = new List<string>();
    }
}
