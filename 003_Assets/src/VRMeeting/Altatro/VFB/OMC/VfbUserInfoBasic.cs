using System;

namespace VRMeeting.Altatro.VFB.OMC
{
    // The common part of a member record returned by the OMC server.
    [Serializable]
    public class VfbUserInfoBasic
    {
        /// <summary>
        /// acc_id is shared by the org, building and space member types that derive from this
        /// class.
        /// </summary>
        public string acc_id;
        public string name;
        public string email;
        // Filled on the client with the downloaded head icon.
        public string headIconDataUrl;
    }
}
