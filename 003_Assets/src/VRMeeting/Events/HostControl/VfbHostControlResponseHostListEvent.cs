/*
 * Bundles a host table, an invite list, a building member list, a self role list and a
 * public-space flag into one readonly result.
 */
using System.Collections.Generic;

using VRMeeting.Altatro.VFB.OMC;

namespace VRMeeting.Events.HostControl
{
    public class VfbHostControlResponseHostListEvent
    {
        /// <summary>
        /// The dictionary is keyed by string; readonly fixes the reference, not the dictionary's
        /// contents.
        /// </summary>
        public readonly Dictionary<string, VfbOwnerInfoBasic> vfbHostTable;
        public readonly List<VfbUserInfo> inviteUserList;
        public readonly List<VfbUserInfoBasic> buildingMemberList;
        public readonly List<string> selfRoleList;
        public readonly bool isInPublicSpace;

        /// <summary>
        /// Stores each collection reference as given, so later changes made by the creator show up
        /// through this event.
        /// </summary>
        public VfbHostControlResponseHostListEvent(
                Dictionary<string, VfbOwnerInfoBasic> vfbHostTable,
                List<VfbUserInfo> inviteUserList,
                List<VfbUserInfoBasic> buildingMemberList,
                List<string> selfRoleList,
                bool isInPublicSpace)
        {
            this.vfbHostTable = vfbHostTable;
            this.inviteUserList = inviteUserList;
            this.buildingMemberList = buildingMemberList;
            this.selfRoleList = selfRoleList;
            this.isInPublicSpace = isInPublicSpace;
        }
    }
}
