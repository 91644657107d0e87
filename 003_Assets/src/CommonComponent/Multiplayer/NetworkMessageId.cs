namespace CommonComponent.Multiplayer
{
    /// <summary> Ids of the unreliable multiplayer messages. </summary>
    public enum NetworkMessageId
    {
        /// <summary>
        /// Must stay below 200 to be treated as an unreliable message by NetworkMessageIdUtil.
        /// </summary>
        MULTIPLAYER_SYNC_PLAYER_TRANSFORM = 42,
    }
}
