/*
 * Holds an invited user's id, guid, name and avatar choice as event data.
 */
using System;

namespace VRMeeting.UserRole
{
    public class UserInviteEventArgs : EventArgs
    {
        public string userId;
        public string userGuid;
        public string userName;
        public int avatarIndex;
        public string avatarId;
    }
}
