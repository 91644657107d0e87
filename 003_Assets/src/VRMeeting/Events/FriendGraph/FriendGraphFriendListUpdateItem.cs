using FriendGraph;

namespace VRMeeting.Events.FriendGraph
{
    // One item of the friend list must show new data (targetUI says which part).
    public class FriendGraphFriendListUpdateItem
    {
        public TargetUI targetUI;
        public IUserRelationship targetUser;
        public string nickName;
        public VRMeeting.AddressBook.UserOnLineLocationInfo onlineLocationInfo;

        /// <summary>
        /// This constructor leaves onlineLocationInfo null, and the other constructor leaves
        /// nickName null.
        /// </summary>
        public FriendGraphFriendListUpdateItem(TargetUI targetUI, IUserRelationship targetUser, string nickName)
        {
            this.targetUI = targetUI;
            this.targetUser = targetUser;
            this.nickName = nickName;
        }

        // The online status and location of the user changed.
        public FriendGraphFriendListUpdateItem(TargetUI targetUI, IUser targetUser, VRMeeting.AddressBook.UserOnLineLocationInfo onlineLocationInfo)
        {
            this.targetUI = targetUI;
            // The cast gives null, not an exception, when the user is not an IUserRelationship.
            this.targetUser = targetUser as IUserRelationship;
            this.onlineLocationInfo = onlineLocationInfo;
        }
    }
}
