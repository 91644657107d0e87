namespace VRMeeting.Events.FriendGraph
{
    // Close the address book panel.
    public class FriendGraphCloseAddressBook
    {
    }
}
