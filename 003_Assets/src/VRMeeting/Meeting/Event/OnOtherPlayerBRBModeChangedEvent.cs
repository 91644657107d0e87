namespace VRMeeting.Meeting.Event
{
    // Another user went away ("be right back") or came back
    public class OnOtherPlayerBRBModeChangedEvent
    {
        /// <summary>
        /// The fields are readonly, so an event keeps the values it was raised with.
        /// </summary>
        public readonly string userId;
        public readonly bool isBRBMode;

        public OnOtherPlayerBRBModeChangedEvent(string inUserId, bool inIsBRBMode)
        {
            userId = inUserId;
            isBRBMode = inIsBRBMode;
        }
    }
}
