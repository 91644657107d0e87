using System;
using System.Collections.Generic;

namespace VRMeeting.Altatro.VFB.OMC
{
    // Answer of the user info query: the members found.
    [Serializable]
    public class VfbUserInfos
    {
        /// <summary>
        /// Starts empty, so a query that finds no one loops over nothing.
        /// </summary>
        public List<VfbUserInfo> members = new List<VfbUserInfo>();
    }
}
