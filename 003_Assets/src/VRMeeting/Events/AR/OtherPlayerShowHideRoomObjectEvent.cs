namespace VRMeeting.Events.AR
{
    // Another player shows or hides the planes of his real room.
    public class OtherPlayerShowHideRoomObjectEvent
    {
        public readonly string senderPlayerId;
        /// <summary>
        /// True to show the sender's room planes, false to hide them.
        /// </summary>
        public readonly bool showRoomObject;

        public OtherPlayerShowHideRoomObjectEvent(string senderPlayerId, bool showRoomObject)
        {
            this.senderPlayerId = senderPlayerId;
            this.showRoomObject = showRoomObject;
        }
    }
}
