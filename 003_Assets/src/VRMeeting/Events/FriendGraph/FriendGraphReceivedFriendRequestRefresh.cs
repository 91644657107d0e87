namespace VRMeeting.Events.FriendGraph
{
    // Refresh the received friend requests.
    public class FriendGraphReceivedFriendRequestRefresh
    {
    }
}
