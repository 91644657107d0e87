using System;

namespace VRMeeting.Altatro.VFB.OMC
{
    // A building that an org member belongs to, and whether the member owns it.
    [Serializable]
    public class VfbBuildingInfoOwner
    {
        public string building_id;
        /// <summary>
        /// True when the member owns this building, not just belongs to it.
        /// </summary>
        public bool is_owner;
    }
}
