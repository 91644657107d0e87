/*
 * Static checks on a User's paid type and room role. IsPersonalOfficeOwner also reads the current
 * file room from session data, so that data must be set.
 */
using UnityEngine;
using CommonComponent;
using VRMeeting.Users;

namespace VRMeeting.HostControl
{
    public class HostControlHelper
    {
        public static bool IsEnterpriseUser(User user)
        {
            return user.UserPaidType == ESyncPaidType.Enterprise;
        }

        public static bool IsEnterpriseHost(User user)
        {
            // True only when both are true: the user is host and the paid type is Enterprise.
            return user.IsHost && user.UserPaidType == ESyncPaidType.Enterprise;
        }

        public static bool IsPersonalOfficeOwner(User user)
        {
            return user.IsRoomOwner &&
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice;
        }
    }
}
