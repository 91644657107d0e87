namespace VRMeeting.Menu
{
    public static partial class MenuUtil
    {
        public static bool GetUserNameById(string userId, out string userName)
        {
            userName = string.Empty;
            // Only online users are searched. The result is false with an empty name for an empty
            // ID, missing user data, or a user who is not online.
            if (string.IsNullOrEmpty(userId) || null == VRMeetingDataManager.instance || null == VRMeetingDataManager.instance.UsersData)
            {
                return false;
            }

            VRMeeting.Users.User user = VRMeetingDataManager.instance.UsersData.GetOnlineUser(userId);
            if (null == user || null == user.Profile)
            {
                return false;
            }
            userName = user.Profile.Name;
            return true;
        }
    }
}
