namespace VRMeeting.Events.FriendGraph
{
    // The current user's community data (status, location) changed.
    public class FriendGraphCurrentUserDataChanged
    {
    }
}
