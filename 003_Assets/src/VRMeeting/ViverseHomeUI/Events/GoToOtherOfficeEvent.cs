namespace VRMeeting.ViverseHomeUI.Events
{
    // Raised when the user goes to another user's office.
    public class GoToOtherOfficeEvent
    {
    }
}
