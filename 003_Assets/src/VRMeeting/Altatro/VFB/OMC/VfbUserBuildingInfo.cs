using System;

namespace VRMeeting.Altatro.VFB.OMC
{
    // A building (container) that the user belongs to.
    [Serializable]
    public class VfbUserBuildingInfo
    {
        public string building_id;
        public string name;
        /// <summary>
        /// True when the user owns the building, not just belongs to it.
        /// </summary>
        public bool is_owner;
    }
}
