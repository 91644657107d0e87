namespace VRMeeting.Altatro.VFB.Events
{
    // Asks for the dynamic meetings of the org.
    public class VfbQueryForDynamicMeetingsEvent
    {
    }
}
