using VRMeeting.Data;

namespace VRMeeting.Altatro.VFB.Events
{
    // Answer of VfbQueryForPersistentMeetingsEvent.
    public class VfbInformPersistentMeetingsEvent
    {
        /// <summary>
        /// Persistent meetings found in reply to the query. They are set only by the constructor.
        /// </summary>
        public readonly OrgMeetingAndTypeModels meetings;

        public VfbInformPersistentMeetingsEvent(OrgMeetingAndTypeModels inMeetings)
        {
            meetings = inMeetings;
        }
    }
}
