namespace VRMeeting.Events.AR
{
    // Another player asks for the planes of the mixed reality user's real room.
    public class OtherPlayerRequestRoomObjectEvent
    {
        /// <summary>
        /// Id of the player who asks for the planes.
        /// </summary>
        public readonly string senderPlayerId;

        public OtherPlayerRequestRoomObjectEvent(string senderPlayerId)
        {
            this.senderPlayerId = senderPlayerId;
        }
    }
}
