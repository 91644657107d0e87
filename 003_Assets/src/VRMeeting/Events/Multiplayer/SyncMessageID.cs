namespace VRMeeting.Events.Multiplayer
{
    /// <summary>
    /// Ids of the unreliable sync messages (below 200, after the player transform id 42).
    /// </summary>
    public enum SyncMessageID
    {
        /// <summary>
        /// This is a fixed wire value; it must stay unique among the sync ids and below 200.
        /// </summary>
        ObjectTransformAndVelocity = 43,
    }
}
