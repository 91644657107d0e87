namespace VRMeeting.Events.FriendGraph
{
    // Refresh the sent friend requests.
    public class FriendGraphSentFriendRequestRefresh
    {
    }
}
