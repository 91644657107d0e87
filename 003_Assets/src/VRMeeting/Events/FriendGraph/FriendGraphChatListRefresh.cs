namespace VRMeeting.Events.FriendGraph
{
    // Refresh the chat list.
    public class FriendGraphChatListRefresh
    {
    }
}
