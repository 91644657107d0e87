/*
 * Test strategy whose icon visibility comes from one location type set through bind.
 */
using System;

namespace VRMeeting.SyncMenu {
    public class PDSSyncMenuIconsMockStrategy : PDSSyncMenuIconsStrategy
    {
        private LocationType deviceType;

        /// <summary>
        /// Looks up the bound location's entry in the inherited EnableIconsDict, so bind should be
        /// called first.
        /// </summary>
        public override bool isNeedShow(IconTypeSO.IconType type)
        {
            return EnableIconsDict[deviceType].Contains(type);
        }

        /// <summary>
        /// Returns this so bind can be chained after construction.
        /// </summary>
        public PDSSyncMenuIconsMockStrategy bind(LocationType type)
        {
            this.deviceType = type;
            return this;
        }

    }
}
