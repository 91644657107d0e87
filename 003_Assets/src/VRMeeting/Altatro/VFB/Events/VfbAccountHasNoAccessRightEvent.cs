namespace VRMeeting.Altatro.VFB.Events
{
    // Raised when the account has no access right to the org.
    public class VfbAccountHasNoAccessRightEvent
    {
    }
}
