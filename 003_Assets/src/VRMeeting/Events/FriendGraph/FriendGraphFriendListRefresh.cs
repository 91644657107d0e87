namespace VRMeeting.Events.FriendGraph
{
    // Refresh the friend list.
    public class FriendGraphFriendListRefresh
    {
    }
}
