/*
 * Signals a caption meeting stop with an optional vfbOwners list, which stays null when the
 * argument is omitted.
 */
using System.Collections.Generic;
using VRMeeting.Altatro.VFB.OMC;

namespace VRMeeting.Events.Caption
{
    public class CaptionStopMeetingEvent
    {
        public readonly List<VfbOwnerInfoBasic> vfbOwners;

        public CaptionStopMeetingEvent(List<VfbOwnerInfoBasic> vfbOwners = null)
        {
            this.vfbOwners = vfbOwners;
        }
    }
}
