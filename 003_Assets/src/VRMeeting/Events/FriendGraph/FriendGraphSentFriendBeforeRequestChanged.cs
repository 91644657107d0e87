namespace VRMeeting.Events.FriendGraph
{
    // Friend requests sent earlier changed.
    public class FriendGraphSentFriendBeforeRequestChanged
    {
    }
}
