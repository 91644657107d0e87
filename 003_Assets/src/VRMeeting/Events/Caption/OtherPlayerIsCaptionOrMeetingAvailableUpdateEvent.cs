/*
 * Reports, for the player with the given uid, one combined flag that covers caption or meeting
 * availability. Both values are fixed at construction.
 */
namespace VRMeeting.Events.Caption
{
    public class OtherPlayerIsCaptionOrMeetingAvailableUpdateEvent
    {
        public readonly string uid;
        public readonly bool isCaptionOrMeetingAvailable;

        public OtherPlayerIsCaptionOrMeetingAvailableUpdateEvent(string uid, bool isCaptionOrMeetingAvailable)
        {
            this.uid = uid;
            this.isCaptionOrMeetingAvailable = isCaptionOrMeetingAvailable;
        }
    }
}
