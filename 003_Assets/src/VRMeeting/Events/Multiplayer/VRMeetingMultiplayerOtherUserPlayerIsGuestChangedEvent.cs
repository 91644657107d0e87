namespace VRMeeting.Events.Multiplayer
{
    /// <summary>
    /// Sent when another player becomes or stops being a guest.
    /// </summary>
    public class VRMeetingMultiplayerOtherUserPlayerIsGuestChangedEvent : VRMeetingMultiplayerBaseEvent
    {
        /// <summary>
        /// Refers to the player given by senderPlayerId; the external guest flag has its own event.
        /// </summary>
        public readonly bool isGuest;

        public VRMeetingMultiplayerOtherUserPlayerIsGuestChangedEvent(string senderPlayerId, bool isGuest) : base(senderPlayerId)
        {
            this.isGuest = isGuest;
        }
    }
}
