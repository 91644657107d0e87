namespace VRMeeting.Altatro.VFB.Events
{
    // Asks for the persistent meetings of the org.
    public class VfbQueryForPersistentMeetingsEvent
    {
    }
}
