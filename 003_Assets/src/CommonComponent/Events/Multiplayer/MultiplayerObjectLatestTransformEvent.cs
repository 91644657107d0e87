namespace CommonComponent.Events.Multiplayer
{
    /// <summary> The latest transform of a shared object, from another player. </summary>
    public class MultiplayerObjectLatestTransformEvent
    {
        public readonly string senderPlayerId;
        public readonly string objectId;
        /// <summary>
        /// The transform the sender last reported for the object named by objectId.
        /// </summary>
        public readonly TransformData transformData;

        public MultiplayerObjectLatestTransformEvent(string senderPlayerId, string objectId, TransformData transformData)
        {
            this.senderPlayerId = senderPlayerId;
            this.objectId = objectId;
            this.transformData = transformData;
        }
    }
}
