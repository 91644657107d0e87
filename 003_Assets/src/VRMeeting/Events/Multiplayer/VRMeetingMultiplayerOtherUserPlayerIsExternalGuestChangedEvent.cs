namespace VRMeeting.Events.Multiplayer
{
    /// <summary>
    /// Sent when another player becomes or stops being an external guest.
    /// </summary>
    public class VRMeetingMultiplayerOtherUserPlayerIsExternalGuestChangedEvent : VRMeetingMultiplayerBaseEvent
    {
        /// <summary>
        /// A separate flag from isGuest in VRMeetingMultiplayerOtherUserPlayerIsGuestChangedEvent;
        /// each changes through its own event.
        /// </summary>
        public readonly bool isExternalGuest;

        public VRMeetingMultiplayerOtherUserPlayerIsExternalGuestChangedEvent(string senderPlayerId, bool isExternalGuest) : base(senderPlayerId)
        {
            this.isExternalGuest = isExternalGuest;
        }
    }
}
