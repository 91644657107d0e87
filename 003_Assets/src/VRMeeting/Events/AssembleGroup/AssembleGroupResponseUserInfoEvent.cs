using System.Collections.Generic;
using VRMeeting.Altatro.VFB.OMC;

namespace VRMeeting.Events.AssembleGroup
{
    public class AssembleGroupResponseUserInfoEvent
    {
        public readonly VfbUserInfos vfbUserInfos;
        /// <summary>
        /// A float value for each string key.
        /// </summary>
        public readonly Dictionary<string, float> userAssembleGroupTable;
        public readonly List<string> savedAssembleGroupList;

        public AssembleGroupResponseUserInfoEvent(VfbUserInfos inVfbUserInfos, Dictionary<string, float> inUserAssembleGroupTable, List<string> inSavedAssembleGroupList)
        {
            vfbUserInfos = inVfbUserInfos;
            userAssembleGroupTable = inUserAssembleGroupTable;
            // The table and the list are stored as given, not copied, so the sender shares them.
            savedAssembleGroupList = inSavedAssembleGroupList;
        }
    }
}
