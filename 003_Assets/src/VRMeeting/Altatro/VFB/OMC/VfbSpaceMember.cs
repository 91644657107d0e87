using System;
using System.Collections.Generic;

namespace VRMeeting.Altatro.VFB.OMC
{
    // A member of a space with the member's roles there (e.g. "space_owner").
    [Serializable]
    public class VfbSpaceMember : VfbUserInfoBasic
    {
        /// <summary>
        /// Role names as plain strings. The list is empty when the reply gives none.
        /// </summary>
        public List<string> roles = new List<string>();
    }
}
