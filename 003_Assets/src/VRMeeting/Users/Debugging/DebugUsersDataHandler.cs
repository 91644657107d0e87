/*
 * Fills the user store with six fixed test users when the component wakes, then logs the whole
 * roster and the friend subset. It reuses the base class's AddUser and list properties, so it
 * follows the same rules as live data. In particular, the relationship passed in is replaced by
 * the result of the address book lookup. No user is added with the Myself relationship, so Me
 * stays null and every SetMy setter returns false here.
 */
using UnityEngine;
using CommonComponent;

namespace VRMeeting.Users.Debugging
{
    public class DebugUsersDataHandler : UsersDataHandler
    {
        /// <summary>
        /// The Friend values passed for two of the entries do not decide anything. AddUser replaces
        /// any relationship other than Myself with the address book's answer, so the friends
        /// printed below are whichever of ids 1 to 6 the address book lists as friends.
        /// </summary>
        void Awake()
        {
            AddUser("1", "David", string.Empty, UserStatus.Online, UserRelationship.Unknown, VRHeadSetDevice.NotDefined, UserDeviceTrackingMethod.Unknown, VRAvatar.AvatarPoseState.Unknown, null, 0f);
            AddUser("2", "Tom", string.Empty, UserStatus.Busy, UserRelationship.Unknown, VRHeadSetDevice.NotDefined, UserDeviceTrackingMethod.Unknown, VRAvatar.AvatarPoseState.Unknown, null, 0f);
            AddUser("3", "Jean", string.Empty, UserStatus.Online, UserRelationship.Friend, VRHeadSetDevice.NotDefined, UserDeviceTrackingMethod.Unknown, VRAvatar.AvatarPoseState.Unknown, null, 0f);
            AddUser("4", "Den", string.Empty, UserStatus.DoNotDisturb, UserRelationship.Unknown, VRHeadSetDevice.NotDefined, UserDeviceTrackingMethod.Unknown, VRAvatar.AvatarPoseState.Unknown, null, 0f);
            AddUser("5", "GG", string.Empty, UserStatus.Online, UserRelationship.Unknown, VRHeadSetDevice.NotDefined, UserDeviceTrackingMethod.Unknown, VRAvatar.AvatarPoseState.Unknown, null, 0f);
            AddUser("6", "Popo", string.Empty, UserStatus.Online, UserRelationship.Friend, VRHeadSetDevice.NotDefined, UserDeviceTrackingMethod.Unknown, VRAvatar.AvatarPoseState.Unknown, null, 0f);
            this.PrintAllUsers();
            this.PrintAllFriends();
        }

        /// <summary>
        /// AllOnlineUsers returns every registered user, whatever the status, so the Busy and
        /// DoNotDisturb entries are listed too. Each name is passed through
        /// SyncStringUtils.GetHideString with 1 before it is logged, not logged as stored.
        /// </summary>
        void PrintAllUsers()
        {
            User[] usersList = this.AllOnlineUsers;
            Debug.Log("All users ------------------------------");
            for (int i = 0; i < usersList.Length; i++)
            {
                Debug.Log("ID: " + usersList[i].Profile.Id
                    + "     Name: " + SyncStringUtils.GetHideString(usersList[i].Profile.Name, 1)
                    + "    " + usersList[i].Status);
            }
        }

        /// <summary>
        /// Lists only users whose stored Relationship is Friend, in the dictionary's enumeration
        /// order.
        /// </summary>
        void PrintAllFriends()
        {
            User[] usersList = this.AllOnlineFriends;
            Debug.Log("Friends ------------------------------");
            for (int i = 0; i < usersList.Length; i++)
            {
                Debug.Log("ID: " + usersList[i].Profile.Id
                    + "     Name: " + SyncStringUtils.GetHideString(usersList[i].Profile.Name, 1)
                    + "    " + usersList[i].Status);
            }
        }
    }
}
