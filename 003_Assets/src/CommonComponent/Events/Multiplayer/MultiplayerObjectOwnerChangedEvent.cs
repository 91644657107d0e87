namespace CommonComponent.Events.Multiplayer
{
    /// <summary> Another player changed the owner of a shared object. </summary>
    public class MultiplayerObjectOwnerChangedEvent
    {
        public readonly string senderPlayerId;
        public readonly string objectId;
        /// <summary>
        /// The player who now owns the object; senderPlayerId is who made the change.
        /// </summary>
        public readonly string ownerId;

        public MultiplayerObjectOwnerChangedEvent(string senderPlayerId, string objectId, string ownerId)
        {
            this.senderPlayerId = senderPlayerId;
            this.objectId = objectId;
            this.ownerId = ownerId;
        }
    }
}
