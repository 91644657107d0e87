namespace VRMeeting.Events.FriendGraph
{
    // The current user's profile changed.
    public class FriendGraphUserProfileChanged
    {
    }
}
