namespace VRMeeting.Events.BusinessCommunity
{
    // Raised when the current business user's data changed.
    public class BusinessCommunityCurrentUserDataChanged
    {
    }
}
