namespace CommonComponent.Multiplayer
{
    /// <summary>
    /// Type byte written at the head of a sync packet body. The unpacker reads it as a packet key,
    /// so the player transform type is the player id key: the player id string follows it.
    /// </summary>
    public enum MultiplayerSyncMessageType : byte
    {
        PlayerTransform = (byte)eSyncPacketKey.szPlayerId,
    }
}
