namespace VRMeeting.Altatro.VFB.Events
{
    // Answer of VfbQueryForOrgMeetingTypeEvent.
    public class VfbInformOrgMeetingTypeEvent
    {
        /// <summary>
        /// Meeting type of the current room, exactly as the answering side gave it.
        /// </summary>
        public readonly string orgMeetingType;

        public VfbInformOrgMeetingTypeEvent(string inOrgMeetingType)
        {
            orgMeetingType = inOrgMeetingType;
        }
    }
}
