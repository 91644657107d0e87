using System;
using VRMeeting.AgoraRtm;
using VRMeeting.Users;

namespace VRMeeting.Menu.UserRole
{
    /// <summary>
    /// The menu that asks the office owner to let another user in; the owner's answer goes to acceptCallback or denyCallback.
    /// </summary>
    public abstract class IRequestToJoinMenuController : MenuController
    {
        public Action<string> acceptCallback;
        public Action<string, DenyResponse> denyCallback;

        /// <summary>
        /// Until a ShowMenu stores values, GetRequesterId returns empty and GetRequesterUser
        /// returns null.
        /// </summary>
        protected string userId = string.Empty;
        protected User requestUser = null;

        public string GetRequesterId()
        {
            return userId;
        }

        public User GetRequesterUser()
        {
            return requestUser;
        }

        public abstract void ShowMenu(string userId, string userName);

        public abstract void ShowMenu(User user);

        /// <summary>
        /// friendsDisplayName is empty when the caller leaves it out.
        /// </summary>
        public abstract void ShowMenu(string userId, string userName, int avatarIndex, long avatarId, string friendsDisplayName = "");
    }
}
