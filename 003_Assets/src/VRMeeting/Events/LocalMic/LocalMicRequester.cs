using UnityEngine;

namespace VRMeeting.Events.LocalMic
{
    /// <summary>
    ///     local mic request features
    ///     Example: if Genie want to set local mic on (LocalMicOn), it will do this:
    ///     GeneieUI: EventBus.Publish(LocalMicBroadcaster.VRMeetingLocalMicChangedEventType.LocalMicOn,
    ///     LocalMicRequestBroadcaster.LocalMicRequester.GenieUI);
    ///     LocalMicBroadcaster: check features flag, and set local mic volume on
    /// </summary>
    public static class LocalMicRequester
    {
        /// <summary>
        /// Each requester is one bit so that several can be combined, e.g. GenieUI | BRBMenu = 9;
        /// None (0) means no requester.
        /// </summary>
        public const int None = 0;
        public const int GenieUI = 1 << 0; /// GenieMenu, Sharing menu, Add Button menu, Facial Tracking menu open
        public const int SpeechToText = 1 << 1; /// Speech to text (ST) is on
        public const int VoiceLog = 1 << 2; /// Record is on, Do not Disturb is on
        public const int BRBMenu = 1 << 3; /// BRB menu is open
        public const int ConferenceCall = 1 << 4; /// Conference Call is on
        public const int HostControl = 1 << 5; /// user received host control "Lock Mic" event
        public const int Tutorial = 1 << 6; /// Special cases
        /// <summary>
        /// USER takes bit 7 (128); a new requester needs its own unused bit to stay combinable.
        /// </summary>
        public const int USER = 1 << 7; /// the user muted or unmuted the mic himself
    }
}
