using System;

namespace VRMeeting.Altatro.VFB.OMC
{
    // An owner of a space or building.
    [Serializable]
    public class VfbOwnerInfoBasic
    {
        /// <summary>
        /// Account id of the owner, in the same form as acc_id of the member types.
        /// </summary>
        public string acc_id;
        public string name;
        public string email;
    }
}
