using FriendGraph;

namespace VRMeeting.Events.FriendGraph
{
    // One item of the friend list must show new data (targetUI says which part).
    public class FriendGraphFriendListUpdateItem
    {
        public TargetUI targetUI;
        public IUserRelationship targetUser;
        public string nickName;

        public FriendGraphFriendListUpdateItem(TargetUI targetUI, IUserRelationship targetUser, string nickName)
        {
            this.targetUI = targetUI;
            this.targetUser = targetUser;
            this.nickName = nickName;
        }
    }
}
