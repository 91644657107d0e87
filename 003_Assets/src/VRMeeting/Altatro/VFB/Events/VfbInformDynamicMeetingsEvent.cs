using VRMeeting.Data;

namespace VRMeeting.Altatro.VFB.Events
{
    // Answer of VfbQueryForDynamicMeetingsEvent.
    public class VfbInformDynamicMeetingsEvent
    {
        /// <summary>
        /// Dynamic meetings found in reply to the query. They are set only by the constructor.
        /// </summary>
        public readonly OrgMeetingAndTypeModels meetings;

        public VfbInformDynamicMeetingsEvent(OrgMeetingAndTypeModels inMeetings)
        {
            meetings = inMeetings;
        }
    }
}
