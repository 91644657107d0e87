namespace VRMeeting.Altatro.VFB.Events
{
    // Asks for the container meetings of the org.
    public class VfbQueryForContainerMeetingsEvent
    {
    }
}
