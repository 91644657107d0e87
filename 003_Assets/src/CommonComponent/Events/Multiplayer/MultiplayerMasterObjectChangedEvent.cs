namespace CommonComponent.Events.Multiplayer
{
    /// <summary> Another player made an object the master object. </summary>
    public class MultiplayerMasterObjectChangedEvent
    {
        /// <summary>
        /// The id of the player who sent the change; objectId names the new master object.
        /// </summary>
        public readonly string senderPlayerId;
        public readonly string objectId;

        public MultiplayerMasterObjectChangedEvent(string senderPlayerId, string objectId)
        {
            this.senderPlayerId = senderPlayerId;
            this.objectId = objectId;
        }
    }
}
