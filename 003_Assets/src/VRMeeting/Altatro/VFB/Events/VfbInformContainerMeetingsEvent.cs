using VRMeeting.Data;

namespace VRMeeting.Altatro.VFB.Events
{
    // Answer of VfbQueryForContainerMeetingsEvent.
    public class VfbInformContainerMeetingsEvent
    {
        /// <summary>
        /// Container meetings found in reply to the query. They are set only by the constructor.
        /// </summary>
        public readonly OrgMeetingAndTypeModels meetings;

        public VfbInformContainerMeetingsEvent(OrgMeetingAndTypeModels inMeetings)
        {
            meetings = inMeetings;
        }
    }
}
