namespace VRMeeting.Events.FriendGraph
{
    // The received friend requests were seen.
    public class FriendGraphReadReceivedFriendRequest
    {
    }
}
