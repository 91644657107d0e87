namespace VRMeeting.Events.FriendGraph
{
    // The user leaves the own home for a friend's home.
    public class LeaveSelfHomeToFriendHomeEvent
    {
    }
}
