namespace VRMeeting.Events.FriendGraph
{
    // Periodic refresh of the address book data.
    public class FriendGraphAutoRefresh
    {
    }
}
