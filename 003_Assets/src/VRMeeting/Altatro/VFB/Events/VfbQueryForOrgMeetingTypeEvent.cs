namespace VRMeeting.Altatro.VFB.Events
{
    // Asks for the org meeting type of the current room.
    public class VfbQueryForOrgMeetingTypeEvent
    {
    }
}
