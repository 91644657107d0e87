namespace VRMeeting.ViverseHomeUI.Events
{
    // Raised when the user is in another user's home.
    public class InOthersHomeEvent
    {
    }
}
