using VRMeeting.Events.Multiplayer;

namespace VRMeeting.Meeting.Event
{
    // Another user changed the height of the head when standing and when sitting (avatar calibration).
    public class VRMeetingMultiplayerStandingHeightChangedEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly float standingHeight;
        public readonly float settingHeight;

        /// <summary>
        /// The sender's id goes to the base event. The heights are kept as given, unchecked.
        /// </summary>
        public VRMeetingMultiplayerStandingHeightChangedEvent(string senderPlayerId, float inStandingHeight, float inSettingHeight) : base(senderPlayerId)
        {
            standingHeight = inStandingHeight;
            settingHeight = inSettingHeight;
        }
    }
}
