namespace VRMeeting.Events.FriendGraph
{
    // Every item of the friend list must show new data.
    public class FriendGraphFriendListUpdateAllItems
    {
    }
}
