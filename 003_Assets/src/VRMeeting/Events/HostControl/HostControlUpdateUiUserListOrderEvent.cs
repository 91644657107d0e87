/*
 * Carries a List of strings; the field is readonly, but the list itself can still be changed.
 */
using System.Collections.Generic;

namespace VRMeeting.Events.HostControl
{
    public class HostControlUpdateUiUserListOrderEvent
    {
        public readonly List<string> newJoinRoomUsers;

        public HostControlUpdateUiUserListOrderEvent(List<string> inUsers)
        {
            newJoinRoomUsers = inUsers;
        }
    }
}
