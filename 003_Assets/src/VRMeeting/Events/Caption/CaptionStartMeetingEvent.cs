/*
 * Carries the inputs for a caption meeting start: the vfbOwners list, a single-language flag, and
 * the speaking and output languages as strings. The list is stored by reference and readonly only
 * blocks reassigning the field, so changes made later to that list through the sender's reference
 * show through.
 */
using System.Collections.Generic;
using VRMeeting.Altatro.VFB.OMC;


namespace VRMeeting.Events.Caption
{
    public class CaptionStartMeetingEvent
    {
        public readonly List<VfbOwnerInfoBasic> vfbOwners;
        public readonly bool isSingleLanguage;
        public readonly string speakingLanguage;
        public readonly string outputLanguage;

        public CaptionStartMeetingEvent(List<VfbOwnerInfoBasic> vfbOwners, bool isSingleLanguage, string speakingLanguage, string outputLanguage)
        { 
            this.vfbOwners = vfbOwners;
            this.isSingleLanguage = isSingleLanguage;
            this.speakingLanguage = speakingLanguage;
            this.outputLanguage = outputLanguage;
        }
    }
}
