using System;

namespace VRMeeting
{
    // Local org info config (OrgInfoConfig.txt in streaming assets), used when the account has no org info.
    [Serializable]
    public class OrgInfoConfig
    {
        /// <summary>
        /// The field names have to match the keys in the config file for serialization to fill
        /// them.
        /// </summary>
        public string OrgId;
        public string OrgName;
    }
}
