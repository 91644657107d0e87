namespace CommonComponent.Events.Multiplayer
{
    /// <summary> Another player interacted with a shared object. </summary>
    public class MultiplayerObjectInteractionEvent
    {
        public readonly string senderPlayerId;
        public readonly string objectId;
        public readonly int interactionId;
        /// <summary>
        /// Arguments of the interaction named by interactionId, whose types depend on that id. The
        /// array is kept as passed.
        /// </summary>
        public readonly object[] parameters;

        public MultiplayerObjectInteractionEvent(string senderPlayerId, string objectId, int interactionId, object[] parameters)
        {
            this.senderPlayerId = senderPlayerId;
            this.objectId = objectId;
            this.interactionId = interactionId;
            this.parameters = parameters;
        }
    }
}
