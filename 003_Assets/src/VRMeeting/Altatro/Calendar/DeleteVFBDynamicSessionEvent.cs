namespace VRMeeting.Altatro.Calendar
{
    // Raised when a dynamic session was deleted.
    public class DeleteVFBDynamicSessionEvent
    {
    }
}
